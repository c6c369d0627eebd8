/*
 * An escalation level's label with its email; EsModel has no members.
 */
namespace JalsaVan.Models
{
    public class EscalationMatrixModel
    {
        public string vchLebel { get; set; }
        public string vchEmail { get; set; }
    }

    public class EsModel
    {
    }
}
