/*
 * Trial and subscription states, each either valid or expired, plus invalid.
 */
namespace IxviVex.Trial_Subsciption
{
    public enum subscription_status
    {
        valid_trial,
        expired_trial,
        valid_subscription,
        expired_subscription,
        invalid
    }
}
