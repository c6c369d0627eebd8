/*
 * Branch lookup data: BranchSearchModel pairs an int id with a short name, and
 * BranchSearchRecordDetailModel carries one branch's contact fields, deriving a display email from
 * the Email text each time it is read.
 */
using System;
namespace JalsaVan.Models
{
    public class BranchSearchModel
    {
        public int BranchId { get; set; }
        public string BranchShortName { get; set; }
    }
    public class BranchSearchRecordDetailModel
    {
        private string _BindingEmailAddress;

        public string BranchName { get; set; }

        public string Contact_Person { get; set; }
        public string Address { get; set; }
        public string Contact_No { get; set; }
        public string Fax_No { get; set; }
        public string Email { get; set; }
        public string GoogleURl { get; set; }

        /// <summary>
        /// The getter takes the text after the first '&gt;' and cuts it at the next '&lt;'; for
        /// "&lt;a&gt;text&lt;/a&gt;" splitting on '&gt;' gives "&lt;a", "text&lt;/a", "", and
        /// element 1 split on '&lt;' yields "text". If Email is blank, has no '&gt;', or the part
        /// after it is blank, the backing field keeps whatever the setter or an earlier read
        /// stored.
        /// </summary>
        public string BindingEmailAddress
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Email))
                {
                    var splitSecondBreak = Email.Split('>');
                    if (splitSecondBreak != null && splitSecondBreak.Length > 1)
                    {
                        var lastString = splitSecondBreak[1];
                        if (!string.IsNullOrWhiteSpace(lastString))
                        {
                            var splitFirstBreak = lastString.Split('<');

                            if (splitFirstBreak != null && splitFirstBreak.Length > 0)
                            {
                                this._BindingEmailAddress = splitFirstBreak[0];
                            }
                        }

                    }
                }
                return this._BindingEmailAddress;
            }
            set { this._BindingEmailAddress = value; }
        }
    }

}
