/*
 * Numbers the command kinds; NotSet is 0, so an unassigned value reads as NotSet.
 */
namespace ZalleTo {
public enum CommandType {
NotSet = 0,
NoTopics = 1,
Solve = 2,
SingleTopic = 3,
SingleTopicWithMore = 4
}
}
