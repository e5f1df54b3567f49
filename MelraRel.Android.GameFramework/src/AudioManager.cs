/*
 * Keeps two keyed registries of SoundEffect clips, one for short effects and one for music, and
 * also drives a background Song through MediaPlayer. A non-looping play fires the clip directly. A
 * looping or counted play reuses one pooled SoundEffectInstance per key, and once a pool holds ten
 * it first tries to evict a stopped instance. Every play is gated per key by a minimum gap in
 * ticks since that key's last accepted play, measured against the game time captured in Update.
 * Counted plays record a target of clip length times count, and Update adds elapsed ticks while
 * the instance plays. When the target is reached it calls the callback and then stops the key.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelraRel.Android.GameFramework
{
    /// <summary>
    /// 游戏音效管理器。
    /// </summary>
    /// <example>
    /// <code source="Samples/SampleAssets/AudioManager.cs" lang="cs" />
    /// </example>
    public sealed class AudioManager : GameComponent
    {
        /// <summary>
        /// Pool size at which PlaySoundEffect tries to evict a stopped instance before adding a new
        /// one. If no pooled instance is stopped, nothing is evicted and the new instance is still
        /// added, so the pool can grow past this size. MusicInstancePoolCapacity plays the same
        /// role for PlayMusic.
        /// </summary>
        private const int SoundEffectInstancePoolCapacity = 10;
        private const int MusicInstancePoolCapacity = 10;

        /// <summary>
        /// 当前实例
        /// </summary>
        public static AudioManager Current { get { return instance; } }
        /// <summary>
        /// Assigned by the constructor, so constructing a second manager replaces the first as
        /// Current.
        /// </summary>
        private static AudioManager instance;

        /// <summary>
        /// 相同音频播放后需要等待多久才能让下一个相同的音频播放（防止一大堆相同音频一起播放导致音量过大）
        /// </summary>
        public int WaitTimeBeforeNextPlay { get { return waitTimeBeforeNextPlay; } set { waitTimeBeforeNextPlay = value; } }
        /// <summary>
        /// Compared with differences of TimeSpan ticks, which are 100 ns each, so the default of
        /// 333333 ticks is about 33.3 ms. A play of the same key inside that gap after its last
        /// accepted play is dropped without any notice.
        /// </summary>
        private int waitTimeBeforeNextPlay = 333333; // 1/30 (0.0333) s

        /// <summary>
        /// 是否允许播放音效
        /// </summary>
        public bool IsPlaySounds
        {
            get { return isPlaySounds; }
            set
            {
                // Turning sounds off stops every pooled effect instance and drops its counted-play
                // bookkeeping. Clips started without a pooled instance are not tracked and are not
                // stopped. Turning sounds back on restarts nothing by itself.
                isPlaySounds = value;
                if (!value)
                {
                    // 如果不允许播放音效，则将正在播放的音效停下
                    StopSoundEffect();
                }
            }
        }

        /// <summary>
        /// 是否允许播放音乐
        /// </summary>
        public bool IsPlayMusic
        {
            get { return isPlayMusic; }
            set
            {
                // Turning music off runs StopMusic, which also stops MediaPlayer and removes
                // counted music from the pool. Turning it back on restarts nothing until
                // ResumeMusic, PlayMusic or PlayBackgroundSong is called.
                isPlayMusic = value;
                if (!value)
                {
                    // 如果不允许播放音乐，则将正在播放的音乐停下
                    StopMusic();
                }
            }
        }

        /// <summary>
        /// 设置背景音乐。设置完立刻自动播放。
        /// </summary>
        public Song BackgroundSong { private get; set; }

        /// <summary>
        /// Registered clips by key. AddSoundEffect also gives every key here an entry in
        /// soundEffectLatestPlayTime, which PlaySoundEffect then reads with the indexer and no
        /// check.
        /// </summary>
        private Dictionary<string, SoundEffect> soundEffects = new Dictionary<string, SoundEffect>();
        /// <summary>
        /// One reusable instance per key, created only for looping and counted plays. Non-looping
        /// plays never add entries here.
        /// </summary>
        private Dictionary<string, SoundEffectInstance> soundEffectInstancePool = new Dictionary<string, SoundEffectInstance>();
        /// <summary>
        /// Number of accepted plays per pooled instance. Eviction takes a stopped instance with
        /// weight 0 at once, otherwise the stopped one with the lowest weight.
        /// </summary>
        private Dictionary<string, int> soundEffectInstanceWeight = new Dictionary<string, int>();
        /// <summary>
        /// Counted-play target in ticks, equal to clip duration times count. The matching progress
        /// in soundEffectInstancePlayedDuration grows in Update only while the instance is Playing,
        /// so paused time does not count toward the target.
        /// </summary>
        private Dictionary<string, long> soundEffectInstancePlayDuration = new Dictionary<string, long>();
        private Dictionary<string, long> soundEffectInstancePlayedDuration = new Dictionary<string, long>();
        /// <summary>
        /// totalGameTime ticks at the last accepted play, resume or stop of each key. It starts at
        /// int.MinValue so the first play always passes the gap check.
        /// </summary>
        private Dictionary<string, long> soundEffectLatestPlayTime = new Dictionary<string, long>();
        /// <summary>
        /// Optional callback per counted key. Update invokes it once when the target is reached,
        /// and StopSoundEffect removes it.
        /// </summary>
        private Dictionary<string, PlayEndCallback> soundEffectInstancePlayEndCallback = new Dictionary<string, PlayEndCallback>();
        private bool isPlaySounds = true;

        /// <summary>
        /// Music mirrors the effect fields one for one, with its own clips, pool, weights,
        /// counters, callbacks and gap timestamps, and its own enable flag.
        /// </summary>
        private readonly Dictionary<string, SoundEffect> _musicDic = new Dictionary<string, SoundEffect>();
        private Dictionary<string, SoundEffectInstance> musicInstancePool = new Dictionary<string, SoundEffectInstance>();
        private Dictionary<string, int> musicInstanceWeight = new Dictionary<string, int>();
        private Dictionary<string, long> musicInstancePlayDuration = new Dictionary<string, long>();
        private Dictionary<string, long> musicInstancePlayedDuration = new Dictionary<string, long>();
        private Dictionary<string, long> musicLatestPlayTime = new Dictionary<string, long>();
        private Dictionary<string, PlayEndCallback> musicInstancePlayEndCallback = new Dictionary<string, PlayEndCallback>();
        private bool isPlayMusic = true;

        /// <summary>
        /// Game time of the latest Update. All gap checks and timestamps use it, so before the
        /// first Update it is zero.
        /// </summary>
        private TimeSpan totalGameTime;

        /// <summary>
        /// Internal, so only this assembly creates the manager. Construction makes it Current.
        /// </summary>
        internal AudioManager(Game context) : base(context)
        {
            instance = this;
        }

        public override void Update(GameTime gameTime)
        {
            // Captured before the counting pass, so plays made later in this frame, and before the
            // next Update, compare against this frame's time.
            totalGameTime = gameTime.TotalGameTime;
            // 检查播放的音效是否已经达到播放结束的时间
            string[] _keys = soundEffectInstancePlayedDuration.Keys.ToArray();
            // Iterates a copied key array because StopSoundEffect removes entries from this
            // dictionary inside the loop.
            foreach (string key in _keys)
            {
                // A key whose instance is paused, stopped or no longer pooled reports a state
                // other than Playing. It neither gains time nor fires.
                if (GetSoundEffectState(key) == SoundState.Playing)
                {
                    soundEffectInstancePlayedDuration[key] += gameTime.ElapsedGameTime.Ticks;
                    // Example: a 0.5 s clip (5,000,000 ticks) played with count 3 has a target of
                    // 15,000,000 ticks. At about 166,667 ticks per frame, this trips after roughly
                    // 90 frames of playing, up to one frame late. The callback runs before
                    // StopSoundEffect, so inside it the key is still Playing and its bookkeeping
                    // is still present.
                    if (soundEffectInstancePlayedDuration[key] >= soundEffectInstancePlayDuration[key])
                    {
                        // 音效已经达到播放结束的时间
                        if (soundEffectInstancePlayEndCallback.ContainsKey(key) && soundEffectInstancePlayEndCallback[key] != null)
                        {
                            // 通知播放结束
                            soundEffectInstancePlayEndCallback[key](key);
                        }
                        // 停止播放，因为播放次数已经到了
                        StopSoundEffect(key);
                    }
                }
            }

            // 检查播放的音乐是否已经达到播放结束的时间
            _keys = musicInstancePlayedDuration.Keys.ToArray();
            // Same counting pass for music. Here StopMusic(key) also takes the instance out of the
            // pool, which StopSoundEffect(key) does not.
            foreach (string key in _keys)
            {
                if (GetMusicState(key) == SoundState.Playing)
                {
                    musicInstancePlayedDuration[key] += gameTime.ElapsedGameTime.Ticks;
                    if (musicInstancePlayedDuration[key] >= musicInstancePlayDuration[key])
                    {
                        // 音乐已经达到播放结束的时间
                        if (musicInstancePlayEndCallback.ContainsKey(key) && musicInstancePlayEndCallback[key] != null)
                        {
                            // 通知播放结束
                            musicInstancePlayEndCallback[key](key);
                        }
                        // 停止播放，因为播放次数已经到了
                        StopMusic(key);
                    }
                }
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// 添加音效。
        /// </summary>
        /// <param name="key">音效的键值</param>
        /// <param name="soundEffect">音效</param>
        public void AddSoundEffect(string key, SoundEffect soundEffect)
        {
            // Re-adding an existing key replaces the clip but leaves any pooled instance made from
            // the old clip in place. It also resets the key's gap timestamp.
            soundEffects[key] = soundEffect;
            soundEffectLatestPlayTime[key] = int.MinValue; // MinValue让音效能立刻播放（totalGameTime.Ticks - int.MinValue > WaitTimeBeforeNextPlay）
        }

        /// <summary>
        /// 移除音效。
        /// </summary>
        /// <param name="key">音效键值</param>
        public void RemoveSoundEffect(string key)
        {
            // Clears the pooled instance and its counting and callback entries first, stopping the
            // instance if needed, then the clip and its timestamp. An unknown key does nothing.
            if (soundEffectInstancePool.ContainsKey(key))
            {
                if (soundEffectInstancePool[key].State != SoundState.Stopped)
                {
                    soundEffectInstancePool[key].Stop();
                }
                soundEffectInstancePool.Remove(key);
                soundEffectInstanceWeight.Remove(key);
                soundEffectInstancePlayDuration.Remove(key);
                soundEffectInstancePlayedDuration.Remove(key);
                soundEffectInstancePlayEndCallback.Remove(key);
            }

            if (soundEffects.ContainsKey(key))
            {
                soundEffects.Remove(key);
                soundEffectLatestPlayTime.Remove(key);
            }
        }

        /// <summary>
        /// 移除所有的音效。
        /// </summary>
        public void RemoveSoundEffect()
        {
            // Keys are copied because entries are removed while iterating.
            foreach (string key in soundEffectInstancePool.Keys.ToArray())
            {
                if (soundEffectInstancePool[key].State != SoundState.Stopped)
                {
                    soundEffectInstancePool[key].Stop();
                }
                soundEffectInstancePool.Remove(key);
                soundEffectInstanceWeight.Remove(key);
                soundEffectInstancePlayDuration.Remove(key);
                soundEffectInstancePlayedDuration.Remove(key);
                soundEffectInstancePlayEndCallback.Remove(key);
            }

            List<string> keys = soundEffects.Keys.ToList<string>();
            foreach (string key in keys)
            {
                if (soundEffects.ContainsKey(key))
                {
                    soundEffects.Remove(key);
                    soundEffectLatestPlayTime.Remove(key);
                }
            }
        }

        /// <summary>
        /// 播放音效。
        /// </summary>
        /// <param name="key">音效键值</param>
        public void PlaySoundEffect(string key)
        {
            // These short overloads fill in full volume, default pitch and centred pan. They route
            // either to the bool-loop form or to the counted form.
            PlaySoundEffect(key, 1f, 0f, 0f, false);
        }

        /// <summary>
        /// 播放音效。采用循环模式播放，以便在指定循环次数之后通知播放结束。如果播放次数未达到指定值，可以通过StopSoundEffect停止播放。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <param name="count">播放次数</param>
        /// <param name="callback">播放结束回调方法</param>
        public void PlaySoundEffect(string key, int count, PlayEndCallback callback)
        {
            PlaySoundEffect(key, 1f, 0f, 0f, count, callback);
        }

        /// <summary>
        /// 播放音效。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <param name="loop">是否循环</param>
        public void PlaySoundEffect(string key, bool loop)
        {
            PlaySoundEffect(key, 1f, 0f, 0f, loop);
        }

        /// <summary>
        /// 播放音效。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <param name="volume">音量(0-1)</param>
        public void PlaySoundEffect(string key, float volume)
        {
            PlaySoundEffect(key, volume, 0f, 0f, false);
        }

        /// <summary>
        /// 播放音效。采用循环模式播放，以便在指定循环次数之后通知播放结束。如果播放次数未达到指定值，可以通过StopSoundEffect停止播放。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="count">播放次数</param>
        /// <param name="callback">播放结束回调方法</param>
        public void PlaySoundEffect(string key, float volume, int count, PlayEndCallback callback)
        {
            PlaySoundEffect(key, volume, 0f, 0f, count, callback);
        }

        /// <summary>
        /// 播放音效。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="loop">是否循环</param>
        public void PlaySoundEffect(string key, float volume, bool loop)
        {
            PlaySoundEffect(key, volume, 0f, 0f, loop);
        }

        /// <summary>
        /// 播放音效。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="pitch">声音频率（高低）(-1-1，0为默认频率)</param>
        /// <param name="pan">声道(-1-1，0为均衡)</param>
        public void PlaySoundEffect(string key, float volume, float pitch, float pan)
        {
            PlaySoundEffect(key, volume, pitch, pan, false);
        }

        /// <summary>
        /// 播放音效。采用循环模式播放，以便在指定循环次数之后通知播放结束。如果播放次数未达到指定值，可以通过StopSoundEffect停止播放。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="pitch">声音频率（高低）(-1-1，0为默认频率)</param>
        /// <param name="pan">声道(-1-1，0为均衡)</param>
        /// <param name="count">播放次数</param>
        /// <param name="callback">播放结束回调方法</param>
        public void PlaySoundEffect(string key, float volume, float pitch, float pan, int count, PlayEndCallback callback)
        {
            // Starts the clip as a looping pooled instance, then records callback, target and
            // progress. These three are recorded even if that call returned early through the gap
            // check or because sounds are off. An unregistered key makes soundEffects[key] throw
            // KeyNotFoundException.
            PlaySoundEffect(key, volume, pitch, pan, true);
            soundEffectInstancePlayEndCallback[key] = callback;
            // Example: a 2 s clip (20,000,000 ticks) with count 3 gives a target of 60,000,000
            // ticks. A count of 0 or less gives a target that the first Update seeing the key
            // Playing already meets.
            soundEffectInstancePlayDuration[key] = soundEffects[key].Duration.Ticks * count;
            // Resetting progress restarts the count even if the same key was in the middle of an
            // earlier count.
            soundEffectInstancePlayedDuration[key] = 0L;
        }

        /// <summary>
        /// 播放音效。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="pitch">声音频率（高低）(-1-1，0为默认频率)</param>
        /// <param name="pan">声道(-1-1，0为均衡)</param>
        /// <param name="loop">是否循环</param>
        public void PlaySoundEffect(string key, float volume, float pitch, float pan, bool loop)
        {
            // An unregistered key, or sounds turned off, makes the call do nothing.
            if (soundEffects.ContainsKey(key) && isPlaySounds)
            {
                // With the default gap of 333333 ticks, a repeat 200,000 ticks after the last
                // accepted play is dropped, while one 400,000 ticks after goes through. After a
                // stop sets the timestamp to 0, the comparison is against game start instead.
                if (totalGameTime.Ticks - soundEffectLatestPlayTime[key] <= waitTimeBeforeNextPlay)
                {
                    return;
                }
                // Clamps to the ranges SoundEffect accepts. For example, volume 1.5 becomes 1 and
                // pitch -2 becomes -1.
                volume = MathHelper.Clamp(volume, 0f, 1f);
                pitch = MathHelper.Clamp(pitch, -1f, 1f);
                pan = MathHelper.Clamp(pan, -1f, 1f);

                if (loop)
                {
                    // A key already pooled reuses its instance, and IsLooped is set only when the
                    // instance is created.
                    if (!soundEffectInstancePool.ContainsKey(key))
                    {
                        if (soundEffectInstancePool.Count >= SoundEffectInstancePoolCapacity)
                        {
                            string poolReleaseKey = string.Empty;
                            // Starting at int.MaxValue makes the first stopped instance with a
                            // positive weight the candidate.
                            int minWeight = int.MaxValue;
                            KeyValuePair<string, int>[] _keyValuePairs = soundEffectInstanceWeight.ToArray<KeyValuePair<string, int>>();
                            foreach (KeyValuePair<string, int> kv in _keyValuePairs)
                            {
                                // Only stopped instances are candidates. When every pooled
                                // instance is playing or paused, nothing is evicted and the pool
                                // grows past capacity.
                                if (soundEffectInstancePool[kv.Key].State == SoundState.Stopped)
                                {
                                    // Weights only count up from 0, so a weight of 0 cannot be
                                    // beaten and the scan stops early.
                                    if (kv.Value == 0)
                                    {
                                        poolReleaseKey = kv.Key;
                                        break;
                                    }
                                    else if (kv.Value < minWeight)
                                    {
                                        minWeight = kv.Value;
                                        poolReleaseKey = kv.Key;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(poolReleaseKey))
                            {
                                // Only the pool and weight entries of the evicted key are removed
                                // here. Its clip stays registered, and a later looping play
                                // creates a fresh instance for it.
                                soundEffectInstancePool.Remove(poolReleaseKey);
                                soundEffectInstanceWeight.Remove(poolReleaseKey);
                            }
                        }
                        // The new instance takes loop, which is always true on this branch.
                        soundEffectInstancePool.Add(key, soundEffects[key].CreateInstance());
                        soundEffectInstancePool[key].IsLooped = loop;
                        soundEffectInstanceWeight.Add(key, 0);
                    }
                    soundEffectInstancePool[key].Volume = volume;
                    soundEffectInstancePool[key].Pitch = pitch;
                    soundEffectInstancePool[key].Pan = pan;
                    soundEffectInstancePool[key].Play();
                    // The weight rises on every accepted looping play, so often-played keys are
                    // evicted later than rarely played ones.
                    soundEffectInstanceWeight[key] += 1;
                }
                else
                {
                    // A fire-and-forget play: nothing in the pool tracks it, so pause, stop,
                    // volume and state calls by key do not reach it.
                    soundEffects[key].Play(volume, pitch, pan);
                }
                // Written only for accepted plays, so dropped plays do not push the gap further
                // out.
                soundEffectLatestPlayTime[key] = totalGameTime.Ticks;
            }
        }

        /// <summary>
        /// 暂停所有正在播放的音效。
        /// </summary>
        public void PauseSoundEffect()
        {
            // Pauses only pooled instances, and a copy of the values is iterated.
            SoundEffectInstance[] _sounds = soundEffectInstancePool.Values.ToArray<SoundEffectInstance>();
            foreach (SoundEffectInstance sound in _sounds)
            {
                if (sound.State == SoundState.Playing)
                {
                    sound.Pause();
                }
            }
        }

        /// <summary>
        /// 暂停播放。
        /// </summary>
        /// <param name="key">音效键值</param>
        public void PauseSoundEffect(string key)
        {
            if (soundEffectInstancePool.ContainsKey(key) && soundEffectInstancePool[key].State == SoundState.Playing)
            {
                soundEffectInstancePool[key].Pause();
            }
        }

        /// <summary>
        /// 继续播放所有已经被暂停的音效。如果音效已被停止，则不能继续播放。
        /// </summary>
        public void ResumeSoundEffect()
        {
            // With sounds off, nothing is resumed and no timestamp changes.
            if (isPlaySounds)
            {
                KeyValuePair<string, SoundEffectInstance>[] _soundEffects = soundEffectInstancePool.ToArray<KeyValuePair<string, SoundEffectInstance>>();
                foreach (KeyValuePair<string, SoundEffectInstance> kv in _soundEffects)
                {
                    if (kv.Value.State == SoundState.Paused)
                    {
                        kv.Value.Resume();
                    }
                    // Every pooled key gets a fresh timestamp, paused or not. A play of any pooled
                    // key right after a resume is therefore dropped until the gap passes.
                    soundEffectLatestPlayTime[kv.Key] = totalGameTime.Ticks;
                }
            }
        }

        /// <summary>
        /// 继续播放。如果音效已被停止，则不能继续播放。
        /// </summary>
        /// <param name="key">音效键值</param>
        public void ResumeSoundEffect(string key)
        {
            if (isPlaySounds)
            {
                if (soundEffectInstancePool.ContainsKey(key) && soundEffectInstancePool[key].State == SoundState.Paused)
                {
                    soundEffectInstancePool[key].Resume();
                }
                // Written even when no instance is pooled. For an unregistered key this adds a new
                // entry to soundEffectLatestPlayTime.
                soundEffectLatestPlayTime[key] = totalGameTime.Ticks;
            }
        }

        /// <summary>
        /// 停止所有正在播放的音效。
        /// </summary>
        public void StopSoundEffect()
        {
            // Stopped instances stay in the pool. ResumeSoundEffect resumes only Paused ones, so
            // they need a new looping play, which reuses them.
            string[] _keys = soundEffectInstancePool.Keys.ToArray();
            foreach (string key in _keys)
            {
                soundEffectInstancePool[key].Stop();
                if (soundEffectInstancePlayedDuration.ContainsKey(key))
                {
                    soundEffectInstancePlayDuration.Remove(key);
                    soundEffectInstancePlayedDuration.Remove(key);
                    soundEffectInstancePlayEndCallback.Remove(key);
                }
                // Resetting to 0 rather than int.MinValue means the next play passes the gap check
                // only once game time exceeds the gap.
                soundEffectLatestPlayTime[key] = 0;
            }
        }

        /// <summary>
        /// 停止播放。
        /// </summary>
        /// <param name="key">音效键值</param>
        public void StopSoundEffect(string key)
        {
            // Unlike StopMusic(key), the stopped instance stays pooled. The counted bookkeeping is
            // dropped, so no callback fires for it.
            if (soundEffectInstancePool.ContainsKey(key))
            {
                soundEffectInstancePool[key].Stop();
            }
            if (soundEffectInstancePlayedDuration.ContainsKey(key))
            {
                soundEffectInstancePlayDuration.Remove(key);
                soundEffectInstancePlayedDuration.Remove(key);
                soundEffectInstancePlayEndCallback.Remove(key);
            }
            soundEffectLatestPlayTime[key] = 0;
        }

        /// <summary>
        /// 获得音效的播放状态。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <returns></returns>
        public SoundState GetSoundEffectState(string key)
        {
            // Keys with no pooled instance report Stopped, including keys played only
            // fire-and-forget.
            return soundEffectInstancePool.ContainsKey(key) ? soundEffectInstancePool[key].State : SoundState.Stopped;
        }

        /// <summary>
        /// 设置音效的音量。
        /// </summary>
        /// <param name="key">音效键值</param>
        /// <param name="volume">音量(0-1)</param>
        public void SetSoundEffectVolume(string key, float volume)
        {
            // Reaches only a pooled instance. The next looping play of the key overwrites this
            // volume with its own argument.
            if (soundEffectInstancePool.ContainsKey(key))
            {
                soundEffectInstancePool[key].Volume = MathHelper.Clamp(volume, 0f, 1f);
            }
        }

        /// <summary>
        /// 设置音效的音量。如果之前对某音效调用过SetSoundEffectVolume方法，则调用此方法不会影响到被设置过的音量。
        /// </summary>
        /// <param name="volume">音量(0-1)</param>
        public void SetSoundEffectVolume(float volume)
        {
            // Overwrites the volume of every pooled instance, including any set earlier for a
            // single key. Fire-and-forget plays are not touched.
            volume = MathHelper.Clamp(volume, 0f, 1f);
            SoundEffectInstance[] _soundEffects = soundEffectInstancePool.Values.ToArray<SoundEffectInstance>();
            foreach (SoundEffectInstance sound in _soundEffects)
            {
                sound.Volume = volume;
            }
        }

        /// <summary>
        /// 添加音乐。
        /// </summary>
        /// <param name="key">音乐的键值</param>
        /// <param name="soundEffect">音乐</param>
        public void AddMusic(string key, SoundEffect soundEffect)
        {
            // Music clips use the same SoundEffect type and the same gap rule as effects, but
            // their own enable flag.
            _musicDic[key] = soundEffect;
            musicLatestPlayTime[key] = int.MinValue; // MinValue让音乐能立刻播放（totalGameTime.Ticks - int.MinValue > WaitTimeBeforeNextPlay）
        }

        /// <summary>
        /// 移除音乐。
        /// </summary>
        /// <param name="key">音乐的键值</param>
        public void RemoveMusic(string key)
        {
            // Same removal order as RemoveSoundEffect(key), against the music collections.
            if (musicInstancePool.ContainsKey(key))
            {
                if (musicInstancePool[key].State != SoundState.Stopped)
                {
                    musicInstancePool[key].Stop();
                }
                musicInstancePool.Remove(key);
                musicInstanceWeight.Remove(key);
                musicInstancePlayDuration.Remove(key);
                musicInstancePlayedDuration.Remove(key);
                musicInstancePlayEndCallback.Remove(key);
            }

            if (_musicDic.ContainsKey(key))
            {
                _musicDic.Remove(key);
                musicLatestPlayTime.Remove(key);
            }
        }

        /// <summary>
        /// 播放音乐。
        /// </summary>
        /// <param name="key">音乐键值</param>
        public void PlayMusic(string key)
        {
            // These short overloads fill in full volume, default pitch and centred pan. They route
            // either to the bool-loop form or to the counted form.
            PlayMusic(key, 1f, 0f, 0f, false);
        }

        /// <summary>
        /// 播放音乐。采用循环模式播放，以便在指定循环次数之后通知播放结束。如果播放次数未达到指定值，可以通过StopMusic停止播放。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <param name="count">播放次数</param>
        /// <param name="callback">播放结束回调方法</param>
        public void PlayMusic(string key, int count, PlayEndCallback callback)
        {
            PlayMusic(key, 1f, 0f, 0f, count, callback);
        }

        /// <summary>
        /// 播放音乐。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <param name="loop">是否循环播放</param>
        public void PlayMusic(string key, bool loop)
        {
            PlayMusic(key, 1f, 0f, 0f, loop);
        }

        /// <summary>
        /// 播放音乐。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <param name="volume">音量(0-1)</param>
        public void PlayMusic(string key, float volume)
        {
            PlayMusic(key, volume, 0f, 0f, false);
        }

        /// <summary>
        /// 播放音乐。采用循环模式播放，以便在指定循环次数之后通知播放结束。如果播放次数未达到指定值，可以通过StopMusic停止播放。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="count">播放次数</param>
        /// <param name="callback">播放结束回调方法</param>
        public void PlayMusic(string key, float volume, int count, PlayEndCallback callback)
        {
            PlayMusic(key, volume, 0f, 0f, count, callback);
        }

        /// <summary>
        /// 播放音乐。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="loop">是否循环播放</param>
        public void PlayMusic(string key, float volume, bool loop)
        {
            PlayMusic(key, volume, 0f, 0f, loop);
        }

        /// <summary>
        /// 播放音乐。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="pitch">声音频率（高低）(-1-1，0为默认频率)</param>
        /// <param name="pan">声道(-1-1，0为均衡)</param>
        public void PlayMusic(string key, float volume, float pitch, float pan)
        {
            PlayMusic(key, volume, pitch, pan, false);
        }

        /// <summary>
        /// 播放音乐。采用循环模式播放，以便在指定循环次数之后通知播放结束。如果播放次数未达到指定值，可以通过StopMusic停止播放。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="pitch">声音频率（高低）(-1-1，0为默认频率)</param>
        /// <param name="pan">声道(-1-1，0为均衡)</param>
        /// <param name="count">播放次数</param>
        /// <param name="callback">播放结束回调方法</param>
        public void PlayMusic(string key, float volume, float pitch, float pan, int count, PlayEndCallback callback)
        {
            // Same sequence as the counted sound-effect play. The fields are set even if the
            // looping call returned early, and an unregistered key makes _musicDic[key] throw.
            PlayMusic(key, volume, pitch, pan, true);
            musicInstancePlayEndCallback[key] = callback;
            // Example: a 30 s track (300,000,000 ticks) with count 2 gives a target of 600,000,000
            // ticks.
            musicInstancePlayDuration[key] = _musicDic[key].Duration.Ticks * count;
            musicInstancePlayedDuration[key] = 0L;
        }

        /// <summary>
        /// 播放音乐。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <param name="volume">音量(0-1)</param>
        /// <param name="pitch">声音频率（高低）(-1-1，0为默认频率)</param>
        /// <param name="pan">声道(-1-1，0为均衡)</param>
        /// <param name="loop">是否循环播放</param>
        public void PlayMusic(string key, float volume, float pitch, float pan, bool loop)
        {
            // Same flow as the looping sound-effect play, checked against isPlayMusic and the
            // music pool.
            if (_musicDic.ContainsKey(key) && isPlayMusic)
            {
                if (totalGameTime.Ticks - musicLatestPlayTime[key] <= waitTimeBeforeNextPlay)
                {
                    return;
                }
                volume = MathHelper.Clamp(volume, 0f, 1f);
                pitch = MathHelper.Clamp(pitch, -1f, 1f);
                pan = MathHelper.Clamp(pan, -1f, 1f);

                if (loop)
                {
                    if (!musicInstancePool.ContainsKey(key))
                    {
                        if (musicInstancePool.Count >= MusicInstancePoolCapacity)
                        {
                            string poolReleaseKey = string.Empty;
                            int minWeight = int.MaxValue;
                            KeyValuePair<string, int>[] _keyValuePairs = musicInstanceWeight.ToArray<KeyValuePair<string, int>>();
                            foreach (KeyValuePair<string, int> kv in _keyValuePairs)
                            {
                                if (musicInstancePool[kv.Key].State == SoundState.Stopped)
                                {
                                    if (kv.Value == 0)
                                    {
                                        poolReleaseKey = kv.Key;
                                        break;
                                    }
                                    else if (kv.Value < minWeight)
                                    {
                                        minWeight = kv.Value;
                                        poolReleaseKey = kv.Key;
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(poolReleaseKey))
                            {
                                musicInstancePool.Remove(poolReleaseKey);
                                musicInstanceWeight.Remove(poolReleaseKey);
                            }
                        }
                        musicInstancePool.Add(key, _musicDic[key].CreateInstance());
                        musicInstancePool[key].IsLooped = loop;
                        musicInstanceWeight.Add(key, 0);
                    }
                    musicInstancePool[key].Volume = volume;
                    musicInstancePool[key].Pitch = pitch;
                    musicInstancePool[key].Pan = pan;
                    musicInstancePool[key].Play();
                    musicInstanceWeight[key] += 1;
                }
                else
                {
                    _musicDic[key].Play(volume, pitch, pan);
                }
                musicLatestPlayTime[key] = totalGameTime.Ticks;
            }
        }

        /// <summary>
        /// 播放背景音乐。
        /// </summary>
        public void PlayBackgroundSong()
        {
            // Playback starts only here, not when BackgroundSong is assigned. It needs a song,
            // music enabled, and MediaPlayer.GameHasControl, which is false while the user's own
            // media is playing.
            if (BackgroundSong != null && isPlayMusic && MediaPlayer.GameHasControl)
            {
                // A paused song resumes where it was, and a stopped one starts over. A song
                // already playing falls through unchanged.
                switch (MediaPlayer.State)
                {
                    case MediaState.Paused:
                        MediaPlayer.Resume();
                        break;
                    case MediaState.Stopped:
                        MediaPlayer.Play(BackgroundSong);
                        MediaPlayer.IsRepeating = true;
                        break;
                }
            }
        }

        /// <summary>
        /// 暂停所有正在播放的音效。包含背景音乐。
        /// </summary>
        public void PauseMusic()
        {
            // Pauses pooled music and, below, the MediaPlayer song. Fire-and-forget music plays
            // are not reached.
            SoundEffectInstance[] _sounds = musicInstancePool.Values.ToArray<SoundEffectInstance>();
            foreach (SoundEffectInstance sound in _sounds)
            {
                if (sound.State == SoundState.Playing)
                {
                    sound.Pause();
                }
            }
            if (MediaPlayer.State == MediaState.Playing)
            {
                MediaPlayer.Pause();
            }
        }

        /// <summary>
        /// 暂停播放。
        /// </summary>
        /// <param name="key">音乐键值</param>
        public void PauseMusic(string key)
        {
            if (musicInstancePool.ContainsKey(key) && musicInstancePool[key].State == SoundState.Playing)
            {
                musicInstancePool[key].Pause();
            }
        }

        /// <summary>
        /// 继续播放所有正在播放的音乐，包含背景音乐。
        /// </summary>
        public void ResumeMusic()
        {
            if (isPlayMusic)
            {
                // Any pooled instance that is not Paused gets Play. Stopped looping music that is
                // still pooled therefore starts again here.
                KeyValuePair<string, SoundEffectInstance>[] _soundEffects = musicInstancePool.ToArray<KeyValuePair<string, SoundEffectInstance>>();
                foreach (KeyValuePair<string, SoundEffectInstance> kv in _soundEffects)
                {
                    if (kv.Value.State == SoundState.Paused)
                    {
                        kv.Value.Resume();
                    }
                    else
                    {
                        // 如果是循环播放的背景音乐，状态会根据调用PlayMusic的时机不同而不同
                        // 如果调用PlayMusic时处于静音状态，那么之后SoundEffectInstance的状态为Stoped，那么恢复静音状态的时候需要调用Play而不是Resume
                        // 如果调用PlayMusic时未处于静音状态，那么之后SoundEffectInstance的状态为Playing，那么如果静音会变为Pause，那么再解除静音状态时就需要调用Resume而不是Play
                        kv.Value.Play();
                    }
                    // Every pooled music key gets a fresh timestamp, so plays right after resuming
                    // are held back by the gap.
                    musicLatestPlayTime[kv.Key] = totalGameTime.Ticks;
                }
                // The background song resumes only from Paused. A stopped song needs
                // PlayBackgroundSong.
                if (MediaPlayer.State == MediaState.Paused)
                {
                    MediaPlayer.Resume();
                }
            }
        }

        /// <summary>
        /// 继续播放。
        /// </summary>
        /// <param name="key">音乐键值</param>
        public void ResumeMusic(string key)
        {
            if (isPlayMusic)
            {
                // Resumes a paused instance and calls Play on any other pooled state. An unpooled
                // key only gets its timestamp written.
                if (musicInstancePool.ContainsKey(key))
                {
                    if (musicInstancePool[key].State == SoundState.Paused)
                    {
                        musicInstancePool[key].Resume();
                    }
                    else
                    {
                        // 如果是循环播放的背景音乐，状态会根据调用PlayMusic的时机不同而不同
                        // 如果调用PlayMusic时处于静音状态，那么之后SoundEffectInstance的状态为Stoped，那么恢复静音状态的时候需要调用Play而不是Resume
                        // 如果调用PlayMusic时未处于静音状态，那么之后SoundEffectInstance的状态为Playing，那么如果静音会变为Pause，那么再解除静音状态时就需要调用Resume而不是Play
                        musicInstancePool[key].Play();
                    }
                }
                musicLatestPlayTime[key] = totalGameTime.Ticks;
            }
        }

        /// <summary>
        /// 停止所有正在播放的音效，包含背景音乐。
        /// </summary>
        public void StopMusic()
        {
            // Non-counted looping music stops but stays pooled, so a later ResumeMusic calls Play
            // on it and it sounds again.
            string[] _keys = musicInstancePool.Keys.ToArray();
            foreach (string key in _keys)
            {
                // Counted music is cleared as well, so a stopped counted play never fires its
                // callback, and leaves the pool, so ResumeMusic does not start it again uncounted.
                musicInstancePool[key].Stop();
                if (musicInstancePlayedDuration.ContainsKey(key))
                {
                    musicInstancePlayDuration.Remove(key);
                    musicInstancePlayedDuration.Remove(key);
                    musicInstancePlayEndCallback.Remove(key);
                    musicInstancePool.Remove(key);
                    musicInstanceWeight.Remove(key);
                }
                musicLatestPlayTime[key] = 0;
            }
            // Also stops the background song, and PlayBackgroundSong then starts it from the
            // beginning because its state is Stopped.
            MediaPlayer.Stop();
        }

        /// <summary>
        /// 停止播放。
        /// </summary>
        /// <param name="key">音乐键值</param>
        public void StopMusic(string key)
        {
            if (musicInstancePool.ContainsKey(key))
            {
                musicInstancePool[key].Stop();
                // Music stopped on purpose, or at the end of its count, leaves the pool, so
                // ResumeMusic does not start it again.
                musicInstancePool.Remove(key);
                musicInstanceWeight.Remove(key);
            }
            if (musicInstancePlayedDuration.ContainsKey(key))
            {
                musicInstancePlayDuration.Remove(key);
                musicInstancePlayedDuration.Remove(key);
                musicInstancePlayEndCallback.Remove(key);
            }
            // Set to 0 rather than int.MinValue, so the next play passes the gap check only once
            // game time exceeds the gap.
            musicLatestPlayTime[key] = 0;
        }

        /// <summary>
        /// 获得音乐的播放状态。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <returns></returns>
        public SoundState GetMusicState(string key)
        {
            // Keys with no pooled instance report Stopped, including music removed by a stop.
            return musicInstancePool.ContainsKey(key) ? musicInstancePool[key].State : SoundState.Stopped;
        }

        /// <summary>
        /// 设置音乐的音量。
        /// </summary>
        /// <param name="key">音乐键值</param>
        /// <param name="volume">音量(0-1)</param>
        public void SetMusicVolume(string key, float volume)
        {
            if (musicInstancePool.ContainsKey(key))
            {
                musicInstancePool[key].Volume = MathHelper.Clamp(volume, 0f, 1f);
            }
        }

        /// <summary>
        /// 设置音乐的音量。如果之前对某音乐调用过SetMusicVolume方法，则调用此方法不会影响到被设置过的音量。
        /// </summary>
        /// <param name="volume">音量(0-1)</param>
        public void SetMusicVolume(float volume)
        {
            // Overwrites the volume of every pooled music instance, including any set earlier for
            // a single key. The MediaPlayer song is not affected.
            volume = MathHelper.Clamp(volume, 0f, 1f);
            SoundEffectInstance[] _soundEffects = musicInstancePool.Values.ToArray<SoundEffectInstance>();
            foreach (SoundEffectInstance sound in _soundEffects)
            {
                sound.Volume = volume;
            }
        }
    }
}
