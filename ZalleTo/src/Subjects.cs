/*
 * Numbers the subjects 1 to 11; NotSet is 0, the default for unassigned values.
 */
namespace ZalleTo {
public enum Subjects {
NotSet = 0,
BasicMath = 1,
PreAlgebra = 2,
Algebra = 3,
Trigonometry = 4,
Precalculus = 5,
Calculus = 6,
Statistics = 7,
Geometry = 8,
FiniteMath = 9,
LinearAlgebra = 10,
Chemistry = 11
}
}
