// Stand-in for TalkingData's TDGAAccount: account details for analytics, dropped.
public class TDGAAccount
{
    public static TDGAAccount SetAccount(string accountId)
    {
        return new TDGAAccount();
    }

    public void SetAccountName(string accountName)
    {
    }

    public void SetLevel(int level)
    {
    }

    public void SetGameServer(string gameServer)
    {
    }
}
