/*
 * One expense type whose id is nullable, so a missing id stays null rather than 0, plus code, name
 * and description strings.
 */
using Prism.Services;

namespace JalsaVan.Models
{
    public class Billing
    {
        public int? intExpenseTypeId { get; set; }
        public string vchExpenseType { get; set; }
        public string vchExpenseTypeCode { get; set; }
        public string vchExpenseTypeDesc { get; set; }
    }
}
