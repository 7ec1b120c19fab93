/// <summary>
/// Holds the player id and auth token from master-server login, plus the sex the host reports.
/// </summary>
public class SessionInfo
{
    public SessionInfo(int playerId, long authToken)
    {
        PlayerId = playerId;
        AuthToken = authToken;
    }

    public int PlayerId { get; set; }
    public long AuthToken { get; set; }

    public WelmeTix.DogSex Sex { get; set; }
}
