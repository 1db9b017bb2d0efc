/// <summary>
/// Player record that CreatePlayer fills from the server's JSON response.
/// </summary>
public class AsyncPlayer
{
	public AsyncPlayer ()
	{
	}

	public int Id {
		get;
		set;
	}

	public string Token {
		get;
		set;
	}

	public string SocialNetwork {
		get;
		set;
	}

	public string UserId {
		get;
		set;
	}
}
