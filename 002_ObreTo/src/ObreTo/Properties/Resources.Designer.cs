namespace ObreTo.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ObreTo.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string About
        {
            get
            {
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        internal static string AIRecommend
        {
            get
            {
                return ResourceManager.GetString("AIRecommend", resourceCulture);
            }
        }
        
        internal static string GenerationChart
        {
            get
            {
                return ResourceManager.GetString("GenerationChart", resourceCulture);
            }
        }
        
        internal static string More
        {
            get
            {
                return ResourceManager.GetString("More", resourceCulture);
            }
        }
        
        internal static string NeedLogin
        {
            get
            {
                return ResourceManager.GetString("NeedLogin", resourceCulture);
            }
        }
        
        internal static string NeedLogin2
        {
            get
            {
                return ResourceManager.GetString("NeedLogin2", resourceCulture);
            }
        }
        
        internal static string NoSongList
        {
            get
            {
                return ResourceManager.GetString("NoSongList", resourceCulture);
            }
        }
        
        internal static string NoSongText
        {
            get
            {
                return ResourceManager.GetString("NoSongText", resourceCulture);
            }
        }
        
        internal static string PopularSong
        {
            get
            {
                return ResourceManager.GetString("PopularSong", resourceCulture);
            }
        }
        
        internal static string str__score_ment {
            get {
                return ResourceManager.GetString("str__score_ment", resourceCulture);
            }
        }
        
        internal static string str_add_favorite {
            get {
                return ResourceManager.GetString("str_add_favorite", resourceCulture);
            }
        }
        
        internal static string str_ai_recommand {
            get {
                return ResourceManager.GetString("str_ai_recommand", resourceCulture);
            }
        }
        
        internal static string str_aicontent {
            get {
                return ResourceManager.GetString("str_aicontent", resourceCulture);
            }
        }
        
        internal static string str_all_start {
            get {
                return ResourceManager.GetString("str_all_start", resourceCulture);
            }
        }
        
        internal static string str_b {
            get {
                return ResourceManager.GetString("str_b", resourceCulture);
            }
        }
        
        internal static string str_chartcontent {
            get {
                return ResourceManager.GetString("str_chartcontent", resourceCulture);
            }
        }
        
        internal static string str_co {
            get {
                return ResourceManager.GetString("str_co", resourceCulture);
            }
        }
        
        internal static string str_d {
            get {
                return ResourceManager.GetString("str_d", resourceCulture);
            }
        }
        
        internal static string str_dm {
            get {
                return ResourceManager.GetString("str_dm", resourceCulture);
            }
        }
        
        internal static string str_e {
            get {
                return ResourceManager.GetString("str_e", resourceCulture);
            }
        }
        
        internal static string str_effect1 {
            get {
                return ResourceManager.GetString("str_effect1", resourceCulture);
            }
        }
        
        internal static string str_effect2 {
            get {
                return ResourceManager.GetString("str_effect2", resourceCulture);
            }
        }
        
        internal static string str_effect3 {
            get {
                return ResourceManager.GetString("str_effect3", resourceCulture);
            }
        }
        
        internal static string str_effect4 {
            get {
                return ResourceManager.GetString("str_effect4", resourceCulture);
            }
        }
        
        internal static string str_f {
            get {
                return ResourceManager.GetString("str_f", resourceCulture);
            }
        }
        
        internal static string str_favorite_genre {
            get {
                return ResourceManager.GetString("str_favorite_genre", resourceCulture);
            }
        }
        
        internal static string str_fem {
            get {
                return ResourceManager.GetString("str_fem", resourceCulture);
            }
        }
        
        internal static string str_genre_chart {
            get {
                return ResourceManager.GetString("str_genre_chart", resourceCulture);
            }
        }
        
        internal static string str_guide_chart {
            get {
                return ResourceManager.GetString("str_guide_chart", resourceCulture);
            }
        }
        
        internal static string str_help_record {
            get {
                return ResourceManager.GetString("str_help_record", resourceCulture);
            }
        }
        
        internal static string str_i {
            get {
                return ResourceManager.GetString("str_i", resourceCulture);
            }
        }
        
        internal static string str_jpop {
            get {
                return ResourceManager.GetString("str_jpop", resourceCulture);
            }
        }
        
        internal static string str_key {
            get {
                return ResourceManager.GetString("str_key", resourceCulture);
            }
        }
        
        internal static string str_last_week_song {
            get {
                return ResourceManager.GetString("str_last_week_song", resourceCulture);
            }
        }
        
        internal static string str_last_year_song {
            get {
                return ResourceManager.GetString("str_last_year_song", resourceCulture);
            }
        }
        
        internal static string str_latestcontent {
            get {
                return ResourceManager.GetString("str_latestcontent", resourceCulture);
            }
        }
        
        internal static string str_legend_now {
            get {
                return ResourceManager.GetString("str_legend_now", resourceCulture);
            }
        }
        
        internal static string str_legend_pick {
            get {
                return ResourceManager.GetString("str_legend_pick", resourceCulture);
            }
        }
        
        internal static string str_legendcontent {
            get {
                return ResourceManager.GetString("str_legendcontent", resourceCulture);
            }
        }
        
        internal static string str_m {
            get {
                return ResourceManager.GetString("str_m", resourceCulture);
            }
        }
        
        internal static string str_m_f {
            get {
                return ResourceManager.GetString("str_m_f", resourceCulture);
            }
        }
        
        internal static string str_my_genre_song {
            get {
                return ResourceManager.GetString("str_my_genre_song", resourceCulture);
            }
        }
        
        internal static string str_mygen_popularsong {
            get {
                return ResourceManager.GetString("str_mygen_popularsong", resourceCulture);
            }
        }
        
        internal static string str_need_select_song {
            get {
                return ResourceManager.GetString("str_need_select_song", resourceCulture);
            }
        }
        
        internal static string str_o {
            get {
                return ResourceManager.GetString("str_o", resourceCulture);
            }
        }
        
        internal static string str_player_tip {
            get {
                return ResourceManager.GetString("str_player_tip", resourceCulture);
            }
        }
        
        internal static string str_pop {
            get {
                return ResourceManager.GetString("str_pop", resourceCulture);
            }
        }
        
        internal static string str_popular_artist {
            get {
                return ResourceManager.GetString("str_popular_artist", resourceCulture);
            }
        }
        
        internal static string str_priority_reservation {
            get {
                return ResourceManager.GetString("str_priority_reservation", resourceCulture);
            }
        }
        
        internal static string str_r {
            get {
                return ResourceManager.GetString("str_r", resourceCulture);
            }
        }
        
        internal static string str_rb {
            get {
                return ResourceManager.GetString("str_rb", resourceCulture);
            }
        }
        
        internal static string str_recommand_theme {
            get {
                return ResourceManager.GetString("str_recommand_theme", resourceCulture);
            }
        }
        
        internal static string str_recommand_today {
            get {
                return ResourceManager.GetString("str_recommand_today", resourceCulture);
            }
        }
        
        internal static string str_reservation {
            get {
                return ResourceManager.GetString("str_reservation", resourceCulture);
            }
        }
        
        internal static string str_rh {
            get {
                return ResourceManager.GetString("str_rh", resourceCulture);
            }
        }
        
        internal static string str_start {
            get {
                return ResourceManager.GetString("str_start", resourceCulture);
            }
        }
        
        internal static string str_t {
            get {
                return ResourceManager.GetString("str_t", resourceCulture);
            }
        }
        
        internal static string str_tempo {
            get {
                return ResourceManager.GetString("str_tempo", resourceCulture);
            }
        }
        
        internal static string str_themecontent {
            get {
                return ResourceManager.GetString("str_themecontent", resourceCulture);
            }
        }
        
        internal static string str_time {
            get {
                return ResourceManager.GetString("str_time", resourceCulture);
            }
        }
        
        internal static string str_top100_chart {
            get {
                return ResourceManager.GetString("str_top100_chart", resourceCulture);
            }
        }
        
        internal static string str_yesterday_popularsong {
            get {
                return ResourceManager.GetString("str_yesterday_popularsong", resourceCulture);
            }
        }
    }
}
