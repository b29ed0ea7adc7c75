/*
 * Numbers the folder kinds; NotSet is 0, the default for unassigned values.
 */
namespace ZalleTo {
public enum FolderTypes {
NotSet = 0,
Classroom = 1,
Problem = 2,
Worksheet = 3,
Graph = 4
}
}
