/*
 * Negative values mark failures and positive values success; Ok and Error alias Success and
 * Failure.
 */
namespace ZalleTo
{
	public enum ResponseStatuses {
		NotSet = 0,
		Unauthorized = -2,
		Failure = -1,
		Success = 1,
		Custom = 2,
		Ok = Success,
		Error = Failure
	}
}
