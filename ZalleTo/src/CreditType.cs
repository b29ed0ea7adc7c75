/*
 * Numbers the credit kinds; Steps is another name for StepByStep, so both equal 2.
 */
namespace ZalleTo {
public enum CreditType {
Unknown = 0,
Tutoring = 1,
StepByStep = 2,
Steps = StepByStep
}
}
