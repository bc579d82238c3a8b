/// <summary>
/// 오류 코드 변환 확장
/// </summary>
public static class ErrorInfoExtension
{
	/// <summary>
	/// Each overload adds the ErrorGroup value to the raw error code, so the group acts as an
	/// offset within one int code.
	/// </summary>
	public static int GetErrorCode(this Nettention.Proud.ErrorInfo error, ErrorGroup type)
	{
		return (int)error.errorType + (int)type;
	}

	public static int GetErrorCode(this NetworkError error, ErrorGroup type)
	{
		return (int)error + (int)type;
	}

	public static int GetErrorCode(this eErrorCode error, ErrorGroup type)
	{
		return (int)error + (int)type;
	}
}
