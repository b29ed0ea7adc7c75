/*
 * Powers of two let roles combine with OR; for example, StepByStep | TutoringAccess equals 3.
 */
namespace ZalleTo {
using System;

[Flags]
public enum UserRoles {
/// <summary>
/// None is 0, so HasFlag(None) is true for any value.
/// </summary>
None = 0,
StepByStep = 1,
TutoringAccess = 2,
Support = 4,
Admin = 8,
Affiliate = 16,
Tutor = 32,
TutorInTraining = 64,
SuperUserTool = 128,
Teacher = 256,
Student = 512,
Free = 1024,
Paid = 2048,
Parent = 4096,
Premium = 8192
	}
}
