/// <summary>
/// An internal class with nothing but an empty public constructor.
/// </summary>
internal class EmptyHelper {
	public EmptyHelper() {
	}
}
