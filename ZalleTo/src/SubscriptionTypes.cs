namespace ZalleTo {
/// <summary>
/// Tutoring plans are separate values, not a flag on Monthly or Yearly.
/// </summary>
public enum SubscriptionTypes {
NotSet = 0,
Monthly = 1,
Yearly = 2,
MonthlyTutoring = 3,
YearlyTutoring = 4,
MWTFree = 5,
MWTRegular = 6,
MWTTrial = 7,
// The names the Android screens use
None = NotSet,
MonthlySubscription = Monthly,
Annual = Yearly,
AnnualTutoring = YearlyTutoring
}
}
