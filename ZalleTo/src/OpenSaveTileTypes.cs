/*
 * Numbers the open/save tile kinds; NotSet is 0, the default for unassigned values.
 */
namespace ZalleTo {
public enum OpenSaveTileTypes {
NotSet = 0,
Folder = 1,
Problem = 2,
Worksheet = 3,
Graph = 4
}
}
