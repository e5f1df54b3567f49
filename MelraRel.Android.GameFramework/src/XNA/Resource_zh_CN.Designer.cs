namespace MelraRel.Android.GameFramework.XNA {
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resource_zh_CN {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource_zh_CN() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MelraRel.Android.GameFramework.XNA.Resource_zh_CN", typeof(Resource_zh_CN).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static byte[] bg_25 {
            get {
                object obj = ResourceManager.GetObject("bg_25", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_alreadyused {
            get {
                object obj = ResourceManager.GetObject("bg_alreadyused", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_black {
            get {
                object obj = ResourceManager.GetObject("bg_black", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_black_1 {
            get {
                object obj = ResourceManager.GetObject("bg_black_1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_blue {
            get {
                object obj = ResourceManager.GetObject("bg_blue", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_changename {
            get {
                object obj = ResourceManager.GetObject("bg_changename", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_chose {
            get {
                object obj = ResourceManager.GetObject("bg_chose", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_clasis_1 {
            get {
                object obj = ResourceManager.GetObject("bg_clasis_1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_fail {
            get {
                object obj = ResourceManager.GetObject("bg_fail", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_modified {
            get {
                object obj = ResourceManager.GetObject("bg_modified", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_my {
            get {
                object obj = ResourceManager.GetObject("bg_my", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_noone {
            get {
                object obj = ResourceManager.GetObject("bg_noone", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_notallowed {
            get {
                object obj = ResourceManager.GetObject("bg_notallowed", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_notconnect {
            get {
                object obj = ResourceManager.GetObject("bg_notconnect", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_pic {
            get {
                object obj = ResourceManager.GetObject("bg_pic", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_profile_middle {
            get {
                object obj = ResourceManager.GetObject("bg_profile_middle", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_sorry {
            get {
                object obj = ResourceManager.GetObject("bg_sorry", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_succefful {
            get {
                object obj = ResourceManager.GetObject("bg_succefful", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_tanchuang {
            get {
                object obj = ResourceManager.GetObject("bg_tanchuang", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_touxiang {
            get {
                object obj = ResourceManager.GetObject("bg_touxiang", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_white {
            get {
                object obj = ResourceManager.GetObject("bg_white", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_white_1 {
            get {
                object obj = ResourceManager.GetObject("bg_white_1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_white_1bian {
            get {
                object obj = ResourceManager.GetObject("bg_white_1bian", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_white_bian {
            get {
                object obj = ResourceManager.GetObject("bg_white_bian", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_zhe1 {
            get {
                object obj = ResourceManager.GetObject("bg_zhe1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_zhe2 {
            get {
                object obj = ResourceManager.GetObject("bg_zhe2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] bg_zhe5 {
            get {
                object obj = ResourceManager.GetObject("bg_zhe5", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_24h {
            get {
                object obj = ResourceManager.GetObject("btn_24h", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_24h_on {
            get {
                object obj = ResourceManager.GetObject("btn_24h_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_camra {
            get {
                object obj = ResourceManager.GetObject("btn_camra", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_camra_on {
            get {
                object obj = ResourceManager.GetObject("btn_camra_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_camra_on_pro {
            get {
                object obj = ResourceManager.GetObject("btn_camra_on_pro", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_camra_pro {
            get {
                object obj = ResourceManager.GetObject("btn_camra_pro", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_cancel {
            get {
                object obj = ResourceManager.GetObject("btn_cancel", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_cancel_on {
            get {
                object obj = ResourceManager.GetObject("btn_cancel_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_clasis_1 {
            get {
                object obj = ResourceManager.GetObject("btn_clasis_1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_clasis_2 {
            get {
                object obj = ResourceManager.GetObject("btn_clasis_2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_clasis_3 {
            get {
                object obj = ResourceManager.GetObject("btn_clasis_3", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_clear {
            get {
                object obj = ResourceManager.GetObject("btn_clear", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_clear_on {
            get {
                object obj = ResourceManager.GetObject("btn_clear_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_get {
            get {
                object obj = ResourceManager.GetObject("btn_get", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_get_on {
            get {
                object obj = ResourceManager.GetObject("btn_get_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_get1 {
            get {
                object obj = ResourceManager.GetObject("btn_get1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_get1_on {
            get {
                object obj = ResourceManager.GetObject("btn_get1_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_history {
            get {
                object obj = ResourceManager.GetObject("btn_history", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_history_on {
            get {
                object obj = ResourceManager.GetObject("btn_history_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_local {
            get {
                object obj = ResourceManager.GetObject("btn_local", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_local_on {
            get {
                object obj = ResourceManager.GetObject("btn_local_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_next {
            get {
                object obj = ResourceManager.GetObject("btn_next", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_next_on {
            get {
                object obj = ResourceManager.GetObject("btn_next_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_next1 {
            get {
                object obj = ResourceManager.GetObject("btn_next1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_next1_on {
            get {
                object obj = ResourceManager.GetObject("btn_next1_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_no {
            get {
                object obj = ResourceManager.GetObject("btn_no", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_no_on {
            get {
                object obj = ResourceManager.GetObject("btn_no_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_ok {
            get {
                object obj = ResourceManager.GetObject("btn_ok", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_ok_on {
            get {
                object obj = ResourceManager.GetObject("btn_ok_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_ok_on_pro {
            get {
                object obj = ResourceManager.GetObject("btn_ok_on_pro", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_ok_on_profile {
            get {
                object obj = ResourceManager.GetObject("btn_ok_on_profile", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_ok_pro {
            get {
                object obj = ResourceManager.GetObject("btn_ok_pro", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_ok_profile {
            get {
                object obj = ResourceManager.GetObject("btn_ok_profile", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_photo {
            get {
                object obj = ResourceManager.GetObject("btn_photo", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_photoon {
            get {
                object obj = ResourceManager.GetObject("btn_photoon", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_profile {
            get {
                object obj = ResourceManager.GetObject("btn_profile", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_profile_on {
            get {
                object obj = ResourceManager.GetObject("btn_profile_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_save {
            get {
                object obj = ResourceManager.GetObject("btn_save", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_save_on {
            get {
                object obj = ResourceManager.GetObject("btn_save_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_submit {
            get {
                object obj = ResourceManager.GetObject("btn_submit", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] btn_submit_on {
            get {
                object obj = ResourceManager.GetObject("btn_submit_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_02 {
            get {
                object obj = ResourceManager.GetObject("cms_02", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_03 {
            get {
                object obj = ResourceManager.GetObject("cms_03", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_04 {
            get {
                object obj = ResourceManager.GetObject("cms_04", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_07 {
            get {
                object obj = ResourceManager.GetObject("cms_07", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_08 {
            get {
                object obj = ResourceManager.GetObject("cms_08", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_09 {
            get {
                object obj = ResourceManager.GetObject("cms_09", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_10 {
            get {
                object obj = ResourceManager.GetObject("cms_10", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_13 {
            get {
                object obj = ResourceManager.GetObject("cms_13", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_14 {
            get {
                object obj = ResourceManager.GetObject("cms_14", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_15 {
            get {
                object obj = ResourceManager.GetObject("cms_15", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_opening_sound {
            get {
                object obj = ResourceManager.GetObject("cms_opening_sound", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] cms_slots_mask {
            get {
                object obj = ResourceManager.GetObject("cms_slots_mask", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] highscore_20 {
            get {
                object obj = ResourceManager.GetObject("highscore_20", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS__24hBtn {
            get {
                return ResourceManager.GetString("HS__24hBtn", resourceCulture);
            }
        }
        
        internal static byte[] hs_avatar_default {
            get {
                object obj = ResourceManager.GetObject("hs_avatar_default", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar1 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar10 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar10", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar2 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar3 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar3", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar4 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar4", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar5 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar5", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar6 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar6", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar7 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar7", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar8 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar8", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatar9 {
            get {
                object obj = ResourceManager.GetObject("hs_avatar9", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatarBtn_default {
            get {
                object obj = ResourceManager.GetObject("hs_avatarBtn_default", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatarBtn1 {
            get {
                object obj = ResourceManager.GetObject("hs_avatarBtn1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_avatarBtn2 {
            get {
                object obj = ResourceManager.GetObject("hs_avatarBtn2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS_avatarChooseCancel {
            get {
                return ResourceManager.GetString("HS_avatarChooseCancel", resourceCulture);
            }
        }
        
        internal static string HS_avatarChooseOk {
            get {
                return ResourceManager.GetString("HS_avatarChooseOk", resourceCulture);
            }
        }
        
        internal static byte[] hs_avatarDefault {
            get {
                object obj = ResourceManager.GetObject("hs_avatarDefault", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_bg_avatar {
            get {
                object obj = ResourceManager.GetObject("hs_bg_avatar", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_bg_avatar_pop {
            get {
                object obj = ResourceManager.GetObject("hs_bg_avatar_pop", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_bg_main {
            get {
                object obj = ResourceManager.GetObject("hs_bg_main", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_bg1 {
            get {
                object obj = ResourceManager.GetObject("hs_bg1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_bg2 {
            get {
                object obj = ResourceManager.GetObject("hs_bg2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_btn_back {
            get {
                object obj = ResourceManager.GetObject("hs_btn_back", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_btn_close {
            get {
                object obj = ResourceManager.GetObject("hs_btn_close", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_btn_home {
            get {
                object obj = ResourceManager.GetObject("hs_btn_home", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_btn_mode {
            get {
                object obj = ResourceManager.GetObject("hs_btn_mode", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS_historyBtn {
            get {
                return ResourceManager.GetString("HS_historyBtn", resourceCulture);
            }
        }
        
        internal static byte[] hs_ico_rank {
            get {
                object obj = ResourceManager.GetObject("hs_ico_rank", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_ico_score {
            get {
                object obj = ResourceManager.GetObject("hs_ico_score", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_listNameFont {
            get {
                object obj = ResourceManager.GetObject("hs_listNameFont", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_listScoreDanweiFont {
            get {
                object obj = ResourceManager.GetObject("hs_listScoreDanweiFont", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_listScoreFont {
            get {
                object obj = ResourceManager.GetObject("hs_listScoreFont", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_loading {
            get {
                object obj = ResourceManager.GetObject("hs_loading", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS_localBtn {
            get {
                return ResourceManager.GetString("HS_localBtn", resourceCulture);
            }
        }
        
        internal static byte[] hs_menu {
            get {
                object obj = ResourceManager.GetObject("hs_menu", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_menu_on {
            get {
                object obj = ResourceManager.GetObject("hs_menu_on", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS_modeBtn {
            get {
                return ResourceManager.GetString("HS_modeBtn", resourceCulture);
            }
        }
        
        internal static byte[] hs_no1 {
            get {
                object obj = ResourceManager.GetObject("hs_no1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_no2 {
            get {
                object obj = ResourceManager.GetObject("hs_no2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_no3 {
            get {
                object obj = ResourceManager.GetObject("hs_no3", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS_rankContent1Label {
            get {
                return ResourceManager.GetString("HS_rankContent1Label", resourceCulture);
            }
        }
        
        internal static string HS_rankContent3Label {
            get {
                return ResourceManager.GetString("HS_rankContent3Label", resourceCulture);
            }
        }
        
        internal static string HS_rankContent5Label {
            get {
                return ResourceManager.GetString("HS_rankContent5Label", resourceCulture);
            }
        }
        
        internal static byte[] hs_rankNoFont {
            get {
                object obj = ResourceManager.GetObject("hs_rankNoFont", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS_recommendTitle {
            get {
                return ResourceManager.GetString("HS_recommendTitle", resourceCulture);
            }
        }
        
        internal static byte[] HS_RecommendTitleFont {
            get {
                object obj = ResourceManager.GetObject("HS_RecommendTitleFont", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS_scoreContent1Label {
            get {
                return ResourceManager.GetString("HS_scoreContent1Label", resourceCulture);
            }
        }
        
        internal static string HS_scoreContent3Label {
            get {
                return ResourceManager.GetString("HS_scoreContent3Label", resourceCulture);
            }
        }
        
        internal static byte[] hs_titleContentFont {
            get {
                object obj = ResourceManager.GetObject("hs_titleContentFont", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_titleFont {
            get {
                object obj = ResourceManager.GetObject("hs_titleFont", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS_titleLabel {
            get {
                return ResourceManager.GetString("HS_titleLabel", resourceCulture);
            }
        }
        
        internal static byte[] hs_titleScoreFont {
            get {
                object obj = ResourceManager.GetObject("hs_titleScoreFont", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_top {
            get {
                object obj = ResourceManager.GetObject("hs_top", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] hs_top1 {
            get {
                object obj = ResourceManager.GetObject("hs_top1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string HS_weekBtn {
            get {
                return ResourceManager.GetString("HS_weekBtn", resourceCulture);
            }
        }
        
        internal static byte[] icon {
            get {
                object obj = ResourceManager.GetObject("icon", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] loading {
            get {
                object obj = ResourceManager.GetObject("loading", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] loading_new {
            get {
                object obj = ResourceManager.GetObject("loading_new", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string SP_buyBtn {
            get {
                return ResourceManager.GetString("SP_buyBtn", resourceCulture);
            }
        }
        
        internal static string SP_topTitleLabel {
            get {
                return ResourceManager.GetString("SP_topTitleLabel", resourceCulture);
            }
        }
        
        internal static byte[] trophy1 {
            get {
                object obj = ResourceManager.GetObject("trophy1", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] trophy2 {
            get {
                object obj = ResourceManager.GetObject("trophy2", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] trophy3 {
            get {
                object obj = ResourceManager.GetObject("trophy3", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
