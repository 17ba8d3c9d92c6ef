using Act.Framework;
using Act.Framework.Contacts;
using Act.Framework.Database;
using Act.Web.Framework.Core;
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using ListItem = System.Web.UI.WebControls.ListItem;

// populatePhoneFieldList, which Send.aspx.cs and Config.aspx.cs call and no file held: the current contact's phone
// number fields, by display name, each item's value the field's name (the PHONE_FIELDNAME of SendSMS_Immediately).
namespace PrinoLio.Web
{
	public partial class Send
	{
		private void populatePhoneFieldList()
		{
			PhoneFieldList.Fill(((SessionManager)ACTSessionManager).Framework, currentContact, phone_numbers, ddPhoneNumbers);
		}
	}

	public partial class Config
	{
		private void populatePhoneFieldList()
		{
			PhoneFieldList.Fill(((SessionManager)ACTSessionManager).Framework, currentContact, phone_numbers, ddPhoneNumbers);
		}
	}

	static class PhoneFieldList
	{
		internal static void Fill(ActFramework framework, Contact contact, List<ListItem> phone_numbers, DropDownList list)
		{
			List<ContactFieldDescriptor> fields = new List<ContactFieldDescriptor>(framework.Contacts.GetContactFieldDescriptors());
			fields.Sort(new cfdSorter());
			foreach (ContactFieldDescriptor cfd in fields)
			{
				string number = Convert.ToString(cfd.GetValue(contact));
				if (cfd.ACTFieldType == FieldDataType.PhoneNumber && !string.IsNullOrWhiteSpace(number))
					phone_numbers.Add(new ListItem(string.Format("{0}: {1}", cfd.DisplayName, number), cfd.Name));
			}
			list.Items.AddRange(phone_numbers.ToArray());
		}
	}
}
