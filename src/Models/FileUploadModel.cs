using Microsoft.Maui.Storage;

namespace JalsaVan.Models
{
    /// <summary>A picked file or photo, waiting to be uploaded with a claim's documents.</summary>
    public class FileUploadModel
    {
        public int Index { get; set; }
        public FileResult files { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public string lblFileName { get; set; }
        public string mediaData { get; set; }
        public string ImagePath { get; set; }
        public string lblImageName { get; set; }
    }
}
