/// <summary>
/// The play record of the games with their own scenes (13-16), made when such a game starts; they
/// add several shots at once.
/// </summary>
public class UserGameAnalyse1 : UserGameAnalyse
{
    public static UserGameAnalyse1 Instance;

    UserGameAnalyse1(int gameType) : base(gameType)
    {
        Instance = this;
    }

    public static UserGameAnalyse1 CreateWhenGameStartAndReturn(int gameType)
    {
        return new UserGameAnalyse1(gameType);
    }

    public void changeShootingCount(int count)
    {
        shootingCount += count;
    }
}
