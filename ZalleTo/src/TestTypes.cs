/*
 * Numbers the test kinds; AllSteps is -1, below the default NotSet at 0.
 */
namespace ZalleTo {
public enum TestTypes {
AllSteps = -1,
NotSet = 0,
FreeTopics = 1,
NoExplanations = 2,
PremiumTopics = 3,
AndroidUpgrade = 4,
Foreign = 5
}
}
