// The missing members of 003's compose form (SmsSending/SmsComposeForm.cs): the constructor that IxviVex.PrinoLio
// calls with a contact, a list and a text, and BindPhoneNumberFields, which turns the phone field names of the
// phone box into the phone fields themselves (the send reads the selected item's field), keeping the selection.
using System.Linq;
using Act.Framework.Contacts;
using Act.Framework.Phones;
using IxviVex;

namespace SmsSending
{
    partial class SmsComposeForm
    {
        /// <summary>The compose form on <paramref name="contact"/> (or the current contact) and <paramref name="contacts"/>
        /// (or the current lookup), with <paramref name="messageText"/> in place of the default template when given.</summary>
        public SmsComposeForm(SmsGateway.SmsSender app, Contact contact, ContactList contacts, string messageText) : this(app)
        {
            if (contact != null) Contact = contact;
            if (contacts != null) Contacts = contacts;
            if (!string.IsNullOrEmpty(messageText))
            {
                TemplateText = messageText;
                TemplatePickedPostLogic();
            }
        }

        private void BindPhoneNumberFields()
        {
            string selected = cbPhoneNumber.SelectedItem != null ? cbPhoneNumber.SelectedItem.ToString() : (phFieldDesc != null ? phFieldDesc.DisplayName : null);
            string[] names = cbPhoneNumber.Items.Cast<object>().Select(i => i.ToString()).ToArray();
            cbPhoneNumber.Items.Clear();
            foreach (string name in names)
            {
                PhoneNumberFieldDescriptor field = actApp.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(name);
                if (field != null) cbPhoneNumber.Items.Add(new ListItem(name, field));
            }
            int index = names.Where(n => actApp.actfwk.PhoneManager.GetPhoneNumberFieldDescriptor(n) != null).ToList().IndexOf(selected);
            cbPhoneNumber.SelectedIndex = index >= 0 ? index : (cbPhoneNumber.Items.Count > 0 ? 0 : -1);
        }
    }
}
