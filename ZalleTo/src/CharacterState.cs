/*
 * Two character states with implicit values 0 and 1, so the default is PRIMARY.
 */
namespace ZalleTo {
public enum CharacterState {
PRIMARY,
SECONDARY
}
}
