// The Salesforce session and reply records that the contact sign-up form (SignupForm.cs) fills from the service's
// replies; no file held them.
namespace ContactSignup
{
    internal class OAuthSession
    {
        public string instance_url;
        public string access_token;
    }

    internal class ApiResponse
    {
        public string status;
        public string returnvalue;
        public string error;
    }

    internal class ApiError
    {
        public string errorCode;
        public string message;
    }
}
