/*
 * Keyboard kinds with implicit values 0–2; Qwerty and Small alias QWERTY and MATH.
 */
namespace ZalleTo {
public enum KeyboardType {
	QWERTY,
	MATH,
	None,
	Qwerty = QWERTY,
	Small = MATH
}
}
