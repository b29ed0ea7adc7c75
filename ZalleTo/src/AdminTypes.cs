/*
 * Numbers the kinds of admin user; NotSet is 0, the default value.
 */
namespace ZalleTo {
public enum AdminTypes {
NotSet = 0,
SysAdmin = 1,
Tester = 2,
Teacher = 3,
BillingAdmin = 4,
Translator = 5,
Affiliate = 6
	}
}
