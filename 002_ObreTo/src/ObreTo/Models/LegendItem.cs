namespace ObreTo.Models
{
    /// <summary>
    /// LegendItem 탑레전드 항목 클래스.
    /// </summary>
    public class LegendItem
    {
        /// <summary>
        /// 추천수
        /// </summary>
        public int RecommCnt { get; set; }
        
        /// <summary>
        /// 제목 
        /// </summary>
        public string Title { get; set; }
       
        /// <summary>
        /// 닉네임
        /// </summary>
        public string Nickname { get; set; }
        /// <summary>
        /// 상시
        /// </summary>
        public int Seq { get; set; }

        /// <summary>
        /// 썸네일
        /// </summary>
        public string Thumbnail { get; set; }
    }
}
