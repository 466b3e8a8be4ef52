using ObreTo.ViewModels.ToplegendDesc;

namespace ObreTo.Models
{
    /// <summary>
    /// 레전드 돌비 화면 상세 화면 정보
    /// </summary>
    public class LegendDetailItem
    {
        /// <summary>
        /// Gets or Sets Seq
        /// </summary>
        public int Seq { get; set; }

        /// <summary>
        /// Gets or sets VideoUrl
        /// </summary>
        public string VideoUrl { get; set; }

        /// <summary>
        /// Gets or sets Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets Nickname
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// Gets or sets Cdate
        /// </summary>
        public string Cdate { get; set; }

        /// <summary>
        /// Gets or sets RecommCnt
        /// </summary>
        public int RecommCnt { get; set; }

        /// <summary>
        /// Gets or sets RecommYn
        /// </summary>
        public FsYn RecommYn { get; set; }

        /// <summary>
        /// Gets or sets ReplyCnt
        /// </summary>
        public int ReplyCnt { get; set; }
    }
}
