/*
 * Numbers the hosts 0 to 9, so an unassigned value means Live.
 */
namespace ZalleTo {
public enum HostType {
Live = 0,
Test3 = 1,
QATest1 = 2,
QATest2 = 3,
QATest3 = 4,
QATest4 = 5,
QATest5 = 6,
QATest6 = 7,
TestSolver = 8,
Local = 9
}
}
