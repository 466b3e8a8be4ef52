namespace ObreTo.Models
{
    /// <summary>
    /// CommentItem class
    /// </summary>
    public class CommentItem
    {
        /// <summary>
        /// Gets or sets Profile
        /// </summary>
        public string Profile { get; set; }
        
        /// <summary>
        /// Gets or sets Comment
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets Nickname
        /// </summary>
        public string Nickname { get; set; }
    }
}
