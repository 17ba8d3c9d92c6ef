/*
 * Declares an empty public class; nothing here uses the imported namespaces.
 */
using System.Windows.Forms;
using Act.Framework;
using Act.Framework.Licensing;
using CustomerProfiles;

namespace IxviVex.Accounts
{
    public class MM_RequestTrial
    {
    }
}
