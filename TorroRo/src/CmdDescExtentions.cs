/*
 * Lets a command descriptor return itself to the CommandsCacher pool through extension-method
 * syntax.
 */
namespace TorroRo {
	public static class CmdDescExtentions {
		public static void ReturnToPool(this CmdDesc _this) {
			CommandsCacher.ReturnDesc(_this);
		}
	}
}
