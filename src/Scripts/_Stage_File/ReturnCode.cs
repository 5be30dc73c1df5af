/// <summary>
/// 서버 응답의 "Result" 값
/// </summary>
public static class ReturnCode
{
	public const int SUCCESS = 1;
	public const int WRONG_USER = 2;
	public const int ERROR_MESSAGE = 3;
}
