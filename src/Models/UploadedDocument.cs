/*
 * Data shapes for document checklists and uploads: Document describes one listed or uploaded item,
 * DocumentRequest asks for a list by card, LOB, product, DCN and claim keys, UploadRequest sends
 * checked Document entries plus Attechment name and content pairs with remarks and user details,
 * and the response types wrap Document lists or omni code-name pairs. Document is the only type
 * here with a field initializer.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JalsaVan.Models
{
    public class Document
    {
        public string vchDocumentName { get; set; }
        public string vchDocumentCode { get; set; }
        public string vchDocumentType { get; set; }
        public bool Is_Checked { get; set; }
        public string vchFileName { get; set; }
        public string vchRemarks { get; set; }
        public string vchDCNNumber { get; set; }
        public string dtCreatedDate { get; set; }
        public string Uploadedby { get; set; }
        /// <summary>
        /// Nullable with intClaimQCId, so a document without these ids keeps null instead of 0;
        /// both request types carry the same nullable pair.
        /// </summary>
        public int? intPolInwardFileId { get; set; }
        public string vchQCName { get; set; }
        public int? intClaimQCId { get; set; }
        public bool isDeleteFile { get; set; }
        /// <summary>
        /// A public field, not a property, read from the shared Settings.ClaimInfoId once when each
        /// Document is constructed, so an instance keeps the value the setting had at that moment.
        /// </summary>
        public string ClaimInfoId = JalsaVan.Helpers.Settings.ClaimInfoId;

    }
    public class DocumentResponse
    {
        public ObservableCollection<Document> DocumentList { get; set; }
    }

    public class DocumentRequest
    {
        /// <summary>
        /// CardID and vchCardID sit side by side; nothing in the type ties one to the other.
        /// </summary>
        public string CardID { get; set; }
        public string vchCardID { get; set; }
        public string token { get; set; }
        public string vchLOBCode { get; set; }
        public string vchType { get; set; }
        public string vchProductCode { get; set; }
        public string vchDCNNumber { get; set; }
        public string ClaimInfoId { get; set; }
        public int? intPolInwardFileId { get; set; }
        public int? intClaimQCId { get; set; }
    }

   /// <summary>
   /// CheckList and AttachmentDetails start null, so a caller must assign collections before adding
   /// items; the DCN key here is DCNNumber, not vchDCNNumber.
   /// </summary>
   public class UploadRequest
    {
        public string CardID { get; set; }
        public string vchCardID { get; set; }
        public string token { get; set; }
        public string vchLOBCode { get; set; }
        public string vchType { get; set; }
        public string vchProductCode { get; set; }
        public string DCNNumber { get; set; }
        public string ClaimInfoId { get; set; }
        public int? intPolInwardFileId { get; set; }
        public int? intClaimQCId { get; set; }
        public string AttachmentRemarks { get; set; }
        public string UserId { get; set; }
        public string IPAddress { get; set; }
        public string Platform { get; set; }
        public ObservableCollection<Document> CheckList { get; set; }
        public ObservableCollection<Attechment> AttachmentDetails { get; set; }
        public string DocumentName { get; set; }
    }
    public class Attechment 
    {
        public string Attachment_FileName {get; set; }
        public string Attachment { get; set; }
    }

    public class UploadedDocumentResponse
    {
        public ObservableCollection<Document> DocumentList { get; set; }
    }

    public class UploadedDocumentCheckListResponse
    {
        public ObservableCollection<Document> DocumentCheckList { get; set; }
    }

    public class GetOmniList
    {
        public string vchomniCode { get; set; }
        public string vchOmniName { get; set; }
    }
    /// <summary>
    /// GetOmniList names both the element type and this property, which C# resolves by context.
    /// </summary>
    public class DocumentType
    {
        public List<GetOmniList> GetOmniList { get; set; }
    }
}
