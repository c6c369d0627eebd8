/*
 * Shapes of the DownloadForm and PolicyBenefit answers: each form is a page name with its link,
 * and each benefit file is a policy number, uploader, creation date and file path, all as text.
 */
using System.Collections.Generic;

namespace JalsaVan.Models
{
    public class DownloadForm
    {
        public string PageName { get; set; }
        public string PageLink { get; set; }
    }

    public class DownloadResponse
    {
        public List<DownloadForm> DownloadFormList { get; set; }
    }

    public class Policybenefit
    {
        public string PolicyNumber { get; set; }
        public string UploadedBy { get; set; }
        public string createddate { get; set; }
        public string FilePath { get; set; }
    }

    public class PolicybenefitResponse
    {
        public List<Policybenefit> PolicybenefitList { get; set; }
    }
}
