/*
 * Lists the two input platforms, PC and Mobile, as an enum.
 */
namespace Constants {

public enum InputCategory {
	PC,
	Mobile,
}
}
