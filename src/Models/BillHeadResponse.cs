/*
 * Holds a list of Billing expense types under the BillHead property.
 */
using System.Collections.ObjectModel;

namespace JalsaVan.Models
{
    public class BillHeadResponse
    {
        public ObservableCollection<Billing> BillHead { get; set; }
    }
}
