using System.Web;

namespace tormeRia.Areas.CP.Controllers
{
    /// <summary>
    /// Holds a file's id, name and path; the setters perform no validation.
    /// </summary>
    public class FileInfo
    {
        public int FileId { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
    }
}
