/*
 * Exposes fixed text only: Email returns "Email" and the label is "Contact".
 */
namespace ContactModels
{
    class ContactDetails
    {
        #region - Public -
        public string Email
        {
            get { return "Email"; }
        }

        public string GetContactLabel()
        {
            return "Contact";
        }
        #endregion
    }
}
