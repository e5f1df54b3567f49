#!/usr/bin/env python3
"""Writes the blank stand-in content: flat translucent PNG textures, silent sounds, the level and
effect XML of Bubble, and the framework's .resx files with their payloads. Run from the repo
root. Fonts (*.xnb) were built once with dotnet-mgcb 3.8.3 from DejaVu Sans and are only copied;
a song's silent .ogg comes from sox if it is missing."""
import os, random, struct, subprocess, zlib

C, R = 'Bubble/Content/', 'MelraRel.Android.GameFramework/src/XNA/'
# Textures: "folder[=WxH]: name[=WxH] ..."; a trailing + also makes name_chn; else the folder's size, else 64x64.
TEX = """
Textures: ElectricPoint1=16x16 ElectricPoint2=16x16 ElectricPoint3=16x16 bow_1=108x100 bow_2=108x100 btn_back btn_back_on
 btn_baida=44x44 btn_boom=44x44 bz=192x192 change_1 change_2 coins=120x40 effect_bubble_blue1=24x24 effect_bubble_blue2=24x24
 effect_bubble_red=24x24 effect_bubble_yellow=24x24 go+=300x120 guangshu=40x120 help=480x800 help_chn=480x800 jiguang=480x10
 lizi=16x16 lizi1=16x16 loading=612x68 nocoins=460x300 power_glow shengzi1=480x40 star=32x32 time time_star=32x32
 tip_circle=100x100 tip_diban=480x800 tip_finger xuxian=16x16
Textures/Background=480x800: bg_1_1 bg_1_2 bg_1_3 bg_2_1 bg_2_2 bg_2_3 bg_2_4=480x40 bg_3_1 bg_3_2 bg_3_3 bg_3_4=480x40
 bg_4_1 bg_4_2 bg_4_3 bg_4_4=480x40 bg_5_1 bg_5_2 bg_5_3 bg_5_4=480x40
Textures/Bubble=44x44: bubbles_0 bubbles_1 bubbles_1s bubbles_2 bubbles_2s bubbles_3 bubbles_3s bubbles_4 bubbles_4s
 bubbles_5 bubbles_5s bubbles_6 bubbles_6s bubbles_7 bubbles_7s bubbles_8 bubbles_8s bubbles_9 bubbles_9s bubbles_baida
 bubbles_jinbi bubbles_shandian bubbles_wood bubbles_zhadan=216x54
Textures/Choose_bg=100x100: btn_haidi btn_haidi_locked btn_haidi_locked_on btn_haidi_on btn_haidi_shine btn_nongchang
 btn_nongchang_on btn_nongchang_shine btn_senlin btn_senlin_locked btn_senlin_locked_on btn_senlin_on btn_senlin_shine
 btn_xiaodao btn_xiaodao_locked btn_xiaodao_locked_on btn_xiaodao_on btn_xiaodao_shine btn_yanshi btn_yanshi_locked
 btn_yanshi_locked_on btn_yanshi_on btn_yanshi_shine btn_no=120x60 btn_unlock=120x60 choose=290x290 choose_bg+=480x800
 numberofstars=100x40 star2=32x32 unlock_bg=452x360 xingshuliang=120x40
Textures/Choose_level=100x130: haidi=480x800 nongchang=480x800 senlin=480x800 xiaodao=480x800 yanshi=480x800 light
 power=120x40 star=24x24 haidi_1 haidi_1_on haidi_2 nongchang_1 nongchang_1_on nongchang_2 senlin_1 senlin_1_on senlin_2
 xiaodao_1 xiaodao_1_on xiaodao_2 yanshi_1 yanshi_1_on yanshi_2
Textures/Gameover=140x70: btn_menu btn_next btn_replay di=480x800 endless_chn=400x100 failscore+=300x60
 gameover_endless=400x100 levelfailed+=400x100 newrecord+=200x80 score+=300x60 star1=80x80 star2=80x80 wow+=400x300
 youwin+=400x100
Textures/Homepage=80x80: aeLogo=1120x360 aeUrl=240x210 btn_aestore btn_aestore_on btn_contact=100x50 btn_endless=300x80
 btn_endless_on=300x80 btn_help btn_help_on btn_more=80x40 btn_music=60x60 btn_music_on=60x60 btn_newgame_black=64x64
 btn_puzzle=300x80 btn_puzzle_on=300x80 btn_rate+=60x60 btn_setting btn_setting_on btn_sound=60x60 btn_sound_on=60x60
 homepage=480x800 paopao=64x64 paopao1=64x64 splash_background=480x800
Textures/Homepage/zh-CN=300x80: btn_endless btn_endless_on btn_puzzle btn_puzzle_on homepage=480x800
Textures/IAPPaymentScreen: iap_btn_refresh iap_btn_refresh_on
Textures/Pause=215x200: btn_continue=140x70 btn_music=80x80 btn_music_on=80x80 btn_sound=80x80 btn_sound_on=80x80
 btn_shoot1+ btn_shoot1_on+ btn_shoot2+ btn_shoot2_on+ pause+=480x100 shoot+=300x30
Textures/PlayScreen: btn_saveme+=274x90
Textures/PlayScreen/Button: btn_buy=160x60 btn_pause=58x48 btn_pause_on=58x48 btn_shoot+=100x100 btn_shoot_on+=200x100
 score_endless+=480x49 score_puzzle+=480x49
Textures/PlayScreen/Roundy=240x120: roundy1_1 roundy1_2 roundy1_happy roundy2_dangerous_1 roundy2_dangerous_2
 roundy_cry=480x120 roundy_dangerous_1 roundy_dangerous_2 roundy_huxi_1=360x120 roundy_huxi_2=360x120
Textures/PlayScreen/Score=160x50: combo_1+ combo_2+ combo_3+ goldcoin=32x32 score_1=200x28
Textures/PlayScreen/Star=36x10: star_1=44x200 star_1_1=44x200 star_2_1 star_2_2=36x140 star_2_3
Textures/PlayScreen/Unlock=400x300: black50=480x800 btn_sure=140x60 unlock_forest+ unlock_island+ unlock_sea+ unlock_volcanic+
Textures/Protack=100x100: btn_add=40x40 btn_add_grey=40x40 btn_add_on=40x40 btn_aestore=80x40 btn_baida1 btn_baida2 btn_boom1
 btn_boom2 btn_comingsoon1+ btn_line1 btn_line2 btn_play1+=200x70 btn_play2+=200x70 btn_play3+=200x70 kuang kuang_lock
 takeyourboosts+=480x800 tili=452x300 tili_1=64x64
Textures/QuitScreen=110x60: bg_quit+=480x800 button_cancel+ button_cancel_on+ button_exit+ button_exit_on+ button_try+
 button_try_on+
Textures/RateScreen: black=480x800 btn_cancel=60x50 btn_ok=70x50 rating_3+=400x300 rating_4+=400x300
Textures/SettingScreen: btn_chose=40x40 btn_chose_on=40x40 setting+=480x560
Textures/Store=90x90: btn_buy=100x60 btn_buy_on=100x60 coin=120x40 store+=480x90 store_01 store_02 store_03 store_04 store_05
 store_bg=456x103
"""
SOUNDS = ('allpass bombo bubble_combo bubble_dis bubble_fall bubble_no_dis bubble_shoot button_click buy_pro change_bubble ele '
          'endlessover get_money level_begin level_failed level_up life_pro modeclick roundyCry splash star2_give star3_give '
          'star_give unlocksence waring youwin').split()
SONGS = ['background', 'background1']
# Embedded textures: name[=WxH], 64x64 where nothing says.
HS = ('hs_bg_main=480x800 hs_avatarBtn_default hs_avatarBtn1 hs_bg1=460x60 hs_bg2=460x60 hs_btn_close hs_btn_home hs_btn_mode hs_ico_rank '
      'hs_ico_score hs_menu=83x50 hs_menu_on=83x50 hs_no1 hs_no2 hs_no3 hs_top=480x80 hs_loading hs_bg_avatar_pop=440x400 '
      'hs_avatarDefault').split() \
     + ['hs_avatar%d' % i for i in range(1, 11)]
FONTS = ('default_font debug_font fps_font hs_titleFont HS_RecommendTitleFont hs_titleContentFont hs_titleScoreFont '
         'hs_rankNoFont hs_listNameFont hs_listScoreFont hs_listScoreDanweiFont ShareTitleFont ShareCommonChineseBlackFont18').split()
SHARE = ['icon_loading_pro', 'share_chat_box=430x200'] + ['share_btn_%s%s' % (k, o) for k in
         ('back', 'share', 'sina', 'tencent', 'facebook', 'twitter') for o in ('', '_on')]
CMS = ['cms_%02d' % i for i in (2, 3, 4, 7, 8, 9, 10, 13, 14, 15)] + ['cms_slots_mask']
STRINGS = ('HS__24hBtn HS_avatarChooseCancel HS_avatarChooseOk HS_historyBtn HS_localBtn HS_modeBtn HS_rankContent1Label '
           'HS_rankContent3Label HS_rankContent5Label HS_recommendTitle HS_scoreContent1Label HS_scoreContent3Label '
           'HS_titleLabel HS_weekBtn SP_buyBtn SP_topTitleLabel').split()
EN = dict(zip(STRINGS, ['24h', 'Cancel', 'OK', 'History', 'Local', 'Mode', 'Of', 'players you rank', 'th', 'Recommended',
                        'Best score', 'points', 'High Scores', 'Week', 'Buy', 'Share']))
ZH = dict(zip(STRINGS, ['24小时', '取消', '确定', '历史', '本地', '模式', '在', '名玩家中排第', '名', '推荐', '最高分', '分',
                        '排行榜', '本周', '购买', '分享']))


def write(path, data):
    os.makedirs(os.path.dirname(path), exist_ok=True)
    open(path, 'wb').write(data.encode() if isinstance(data, str) else data)


def png(w, h, rgba):
    chunk = lambda t, d: struct.pack('>I', len(d)) + t + d + struct.pack('>I', zlib.crc32(t + d))
    raw = b''.join(b'\0' + bytes(rgba) * w for _ in range(h))
    return (b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 6, 0, 0, 0))
            + chunk(b'IDAT', zlib.compress(raw, 9)) + chunk(b'IEND', b''))


def b7(n):
    o = bytearray()
    while True:
        b, n = n & 0x7F, n >> 7
        o.append(b | (0x80 if n else 0))
        if not n: return bytes(o)


s7 = lambda t: b7(len(t.encode())) + t.encode()
i32 = lambda v: struct.pack('<i', v)
RD = 'Microsoft.Xna.Framework.Content.'


def xnb(readers, body):
    p = b7(len(readers)) + b''.join(s7(RD + r) + i32(0) for r in readers) + b7(0) + body
    return b'XNBd\x05\x00' + i32(10 + len(p)) + p


def texture_xnb(w, h, rgba):  # SurfaceFormat.Color, premultiplied, one mip level
    a = rgba[3] / 255
    px = bytes([round(rgba[0] * a), round(rgba[1] * a), round(rgba[2] * a), rgba[3]]) * (w * h)
    return xnb(['Texture2DReader'], b7(1) + i32(0) + i32(w) + i32(h) + i32(1) + i32(len(px)) + px)


def sound_xnb(ms=100, rate=22050):
    fmt, pcm = struct.pack('<HHIIHHH', 1, 1, rate, rate * 2, 2, 16, 0), bytes(rate * ms // 1000 * 2)
    return xnb(['SoundEffectReader'], b7(1) + i32(len(fmt)) + fmt + i32(len(pcm)) + pcm + i32(0) + i32(0) + i32(ms))


KINDS = {'1': (60, 60, 60), '2': (255, 150, 150), '3': (160, 60, 200), '4': (40, 80, 230), '5': (255, 150, 30),
         '6': (250, 220, 40), '7': (120, 200, 255), '8': (40, 190, 60), '9': (220, 30, 30)}  # bubbles_N by kind


def colour(folder, name=''):
    if name[:8] == 'bubbles_' and name[8:9] in KINDS: return KINDS[name[8]] + (200,)
    h = zlib.crc32(folder.encode())
    return (64 + h % 160, 64 + (h >> 8) % 160, 64 + (h >> 16) % 160, 160)


def size(item, default='64x64'):
    name, _, wh = item.partition('=')
    return (name,) + tuple(map(int, (wh or default).split('x')))


def textures():
    for line in TEX.replace('\n ', ' ').strip().splitlines():
        head, names = line.split(':')
        folder, fw, fh = size(head)
        for name, w, h in (size(x, f'{fw}x{fh}') for x in names.split()):
            for n in ([name[:-1], name[:-1] + '_chn'] if name.endswith('+') else [name]):
                write(f'{C}{folder}/{n}.png', png(w, h, colour(folder, n)))
    for n, (w, h) in (('luckyfishing', (96, 96)), ('luckyfishing346x200', (346, 200))):
        write(f'Bubble/Recommend/{n}.png', png(w, h, colour('Recommend')))


def sounds():
    for n in SOUNDS: write(f'{C}Sound/{n}.xnb', sound_xnb())
    for n in SONGS:
        write(f'{C}Sound/{n}.xnb', xnb(['SongReader', 'Int32Reader'], b7(1) + s7(n + '.ogg') + b7(2) + i32(1000)))
        if not os.path.exists(f'{C}Sound/{n}.ogg'):
            subprocess.run(['sox', '-n', '-r', '22050', '-c', '1', f'{C}Sound/{n}.ogg', 'trim', '0', '1'], check=True)


def levels():
    for si, scene in enumerate(['Farm', 'Island', 'YanShi', 'Sea', 'Forest']):
        rnd, out = random.Random(scene), ['<?xml version="1.0" encoding="utf-8"?>', '<BulletEffectList>']
        palette = 'YRBGPODXZ'[si:] + 'YRBGPODXZ'[:si]
        for lv in range(1, 81):
            colours, rows = palette[:3 + (lv - 1) // 16], 3 + (lv - 1) // 12
            extra = 'IWCE'[:max(0, lv - 2)]  # coin from level 3, wood 4, air 5 (as the Farm lessons show them), electric 6
            out += ['  <Item>', f'    <Level>{lv}</Level>']
            for r in range(14):
                cells, last = '', ''
                for run in (rnd.choice([(5, 5), (3, 3, 4), (3, 4, 3), (4, 3, 3)]) if r < rows else ()):
                    last = rnd.choice([c for c in colours if c != last])
                    cells += last * run
                if 0 < r < rows and extra:  # one special per row below the top, the newest kind in row 2
                    i = rnd.randrange(9)
                    cells = cells[:i] + (extra[-1] if r == 1 else rnd.choice(extra)) + cells[i + 1:]
                if cells and r % 2:  # odd rows sit half a cell right and hold 9 bubbles; '-' leaves the 10th empty
                    cells = cells[:9] + '-'
                out.append(f'    <Row{r + 1}>{cells}</Row{r + 1}>' if cells else f'    <Row{r + 1} />')
            out.append('  </Item>')
        write(f'{C}Sence{scene}LevelData.xml', '\n'.join(out + ['</BulletEffectList>', '']))


def effects():
    keys = ('textureFilename minInitialSpeed maxInitialSpeed minAcceleration maxAcceleration minLifetime maxLifetime '
            'minScale maxScale minNumParticles maxNumParticles minRotationSpeed maxRotationSpeed delayTime').split()
    items = [('lizi1', 60, 160, -120, -40, 0.3, 0.6, 0.5, 1, 6, 10, -3, 3, 0),       # [0] bubble burst
             ('lizi', 40, 120, -80, -20, 0.4, 0.8, 0.6, 1.2, 8, 12, -2, 2, 0),       # [1] menu-button burst
             ('star', 200, 400, -120, -60, 1, 2, 0.5, 1, 30, 40, -4, 4, 1)]          # [2] win fireworks
    out = ['<?xml version="1.0" encoding="utf-8"?>', '<BulletEffectList>']
    for it in items:
        out += ['  <Item>'] + [f'    <{k}>{v}</{k}>' for k, v in zip(keys, it)] + ['  </Item>']
    write(f'{C}EffectData.xml', '\n'.join(out + ['</BulletEffectList>', '']))


def resx(name, files, strings):
    out = ['<?xml version="1.0" encoding="utf-8"?>', '<root>',
           '  <resheader name="resmimetype"><value>text/microsoft-resx</value></resheader>',
           '  <resheader name="version"><value>2.0</value></resheader>',
           '  <resheader name="reader"><value>System.Resources.ResXResourceReader, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>',
           '  <resheader name="writer"><value>System.Resources.ResXResourceWriter, System.Windows.Forms, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></resheader>']
    for key, (fname, data) in sorted(files.items()):
        write(f'{R}Resources/{fname}', data)
        out.append(f'  <data name="{key}" type="System.Resources.ResXFileRef, System.Windows.Forms"><value>Resources/{fname};'
                   'System.Byte[], mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089</value></data>')
    out += [f'  <data name="{k}" xml:space="preserve"><value>{v}</value></data>' for k, v in sorted(strings.items())]
    write(f'{R}{name}.resx', '\n'.join(out + ['</root>', '']))


def resources():
    fonts = {f: (f + '.xnb', open(f'{R}Resources/{f}.xnb', 'rb').read()) for f in FONTS}
    tex = {n: (n + '.xnb', texture_xnb(w, h, colour('hs'))) for n, w, h in map(size, HS)}
    tex.update({n: (n + '.png', png(w, h, colour('share'))) for n, w, h in map(size, SHARE)})
    resx('Resource', {**fonts, **tex}, EN)
    cms = {n: (n + '.xnb', texture_xnb(64, 64, colour('cms'))) for n in CMS}
    cms['cms_opening_sound'] = ('cms_opening_sound.xnb', sound_xnb())
    resx('Resource_zh_CN', cms, ZH)
    resx('AppResources', {}, {k: v for k, v in EN.items() if k.startswith('HS_')})


if __name__ == '__main__':
    textures(); sounds(); levels(); effects(); resources()
