using System;
using System.Collections.Generic;

using Fusion.Social;

/// <summary>
/// Represents asynchronous challenge. Use it to create new async challenges or to handle received async challenges.
/// Asynchronous challenge is a gameplay construct that is exchanged between two users. Normally a challenger requests
/// an asynchronous challenge from the system. The challenger starts the game and competes while game is inactive, opening
/// a reverse twist for the challenged player. A normal application is Turn-Based game where player sends a challenge to
/// another player. The opponent plays its turn while the game is closed. When it is finished opponent adds some metadata
/// to the game that should describe the turn that he made.
/// </summary>
public class AsyncChallenge
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AsyncChallenge" /> class.
    /// Use this constructor to create new async challenges.
    /// </summary>
    /// <param name="challenged">An instance of <see cref="Fusion.Social.SocialUser" /> that identifies the human being who is challenged</param>
    /// <param name="gameCode">Game code, one of the predefined codes for Async Challenges on the developer portal.</param>
    /// <returns></returns>
    public AsyncChallenge( SocialUser challenged, string gameCode )
    {
        // Id -1 with state Invalid marks a challenge not yet created on the platform; Create
        // replaces both with the platform's values.
        Id = -1;
        Challenged = challenged;
        // The platform comes from the challenged user, and the challenger is that platform's
        // current user. challenged must not be null.
        SocialPlatform = Singleton<SocialManager>.Instance.GetPlatform( Challenged.PlatformName );
        Challenger = SocialPlatform.GetUser();
        GameCode = gameCode;
        Prize = 0;
        // Stays at DateTime.MaxValue until Create copies the platform's expiration.
        ExpirationDate = DateTime.MaxValue;
        State = AsyncChallengeState.Invalid;
        Metadata = new Dictionary<string, object>();
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="AsyncChallenge" /> class.
    /// This constructor is used by implementation of social platforms and should not be
    /// used by any application.
    /// </summary>
    /// <param name="id">Async challenge ID set by the system.</param>
    /// <param name="challenger">An instance of <see cref="Fusion.Social.SocialUser" /> that identifies the human being who launched a challenge.</param>
    /// <param name="challenged">An instance of <see cref="Fusion.Social.SocialUser" /> that identifies the human being who is challenged.</param>
    /// <param name="gameCode">Game code set by the application.</param>
    /// <param name="prize">Prize that is promised from the challenger.</param>
    /// <param name="expirationDate">Expiration date of a challenge.</param>
    /// <param name="state">State of the async challenge. It can be one of the predefined states of <see cref="AsyncChallengeState" /></param>
    public AsyncChallenge( int id, SocialUser challenger, SocialUser challenged, string gameCode, int prize, DateTime expirationDate, AsyncChallengeState state )
    {
        Id = id;
        Challenger = challenger;
        Challenged = challenged;
        GameCode = gameCode;
        Prize = prize;
        ExpirationDate = expirationDate;
        State = state;
        // Here the platform comes from the challenger; the other constructor uses the challenged
        // user.
        SocialPlatform = Singleton<SocialManager>.Instance.GetPlatform( Challenger.PlatformName );
        Metadata = new Dictionary<string, object>();
    }

    /// <summary>
    /// Gets or sets the async challenge ID.
    /// </summary>
    /// <value>The async challenge ID.</value>
    public int Id { get; set; }

    /// <summary>
    /// Gets or sets an instance of <see cref="Fusion.Social.SocialUser" /> that identifies the human being who launched a challenge.
    /// </summary>
    /// <value>The challenger.</value>
    public SocialUser Challenger { get; set; }

    /// <summary>
    /// Gets or sets an instance of <see cref="Fusion.Social.SocialUser" /> that identifies the human being who is challenged.
    /// </summary>
    /// <value>The challenged.</value>
    public SocialUser Challenged { get; set; }

    /// <summary>
    /// Gets or sets the game code set by the application.
    /// </summary>
    /// <value>The game code.</value>
    public string GameCode { get; set; }

    /// <summary>
    /// Gets or sets the prize that is promised from the challenger.
    /// </summary>
    /// <value>The prize.</value>
    public int Prize { get; set; }

    /// <summary>
    /// Gets or sets the expiration date of a challenge.
    /// </summary>
    /// <value>The expiration date.</value>
    public DateTime ExpirationDate { get; set; }

    /// <summary>
    /// Gets or sets the state of the async challenge. It can be one of the predefined states of <see cref="AsyncChallengeState" />.
    /// </summary>
    /// <value>The state.</value>
    public AsyncChallengeState State { get; set; }

    /// <summary>
    /// Gets the social platform the challenge belongs to.
    /// </summary>
    /// <value>The social platform.</value>
    public ISocialPlatform SocialPlatform { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the caller of any method of this class is a challenger.
    /// </summary>
    /// <value><c>true</c> if this instance is challenger; otherwise, <c>false</c>.</value>
    public bool IsChallenger
    {
        get
        {
            // Compares the platform's current user with Challenger through Equals. With no current
            // user it returns false.
            SocialUser user = SocialPlatform.GetUser();
            return user != null && user.Equals( Challenger );
        }
    }

    /// <summary>
    /// Gets metadata dictionary.
    /// </summary>
    /// <value>The metadata.</value>
    public Dictionary<string, object> Metadata { get; private set; }

    /// <summary>
    /// Creates new async challenge as specified in the constructor.
    /// </summary>
    /// <param name="callback">Callback that may be specified. Boolean argument of the callback specifies success of the create operation.</param>
    public void Create( Action<bool> callback )
    {
        // Only the challenged user, game code and prize are sent. Local Metadata survives Create
        // but must be sent with SendMetadata. A null result reports false.
        SocialPlatform.CreateChallenge( Challenged.PlatformName, Challenged.Id, GameCode, Prize, delegate( AsyncChallenge asyncChallenge )
        {
            if ( asyncChallenge != null )
            {
                Id = asyncChallenge.Id;
                Challenged = asyncChallenge.Challenged;
                Challenger = asyncChallenge.Challenger;
                GameCode = asyncChallenge.GameCode;
                Prize = asyncChallenge.Prize;
                ExpirationDate = asyncChallenge.ExpirationDate;
                State = asyncChallenge.State;
                // Resolved again from the challenger the platform returned.
                SocialPlatform = Singleton<SocialManager>.Instance.GetPlatform( Challenger.PlatformName );

                if ( callback != null )
                    callback( true );
            }
            else if ( callback != null )
                callback( false );
        } );
    }

    /// <summary>
    /// Accepts an async challenge.
    /// </summary>
    /// <param name="callback">Callback that may be specified. Boolean argument of the callback specifies success of the accept operation.</param>
    public void Accept( Action<bool> callback = null )
    {
        // These calls use Id as it stands. Before Create succeeds it is -1.
        SocialPlatform.AcceptChallenge( Id, callback );
    }

    /// <summary>
    /// Declines an async challenge.
    /// </summary>
    /// <param name="callback">Callback that may be specified. Boolean argument of the callback specifies success of the decline operation.</param>
    public void Decline( Action<bool> callback = null )
    {
        SocialPlatform.DeclineChallenge( Id, callback );
    }

    /// <summary>
    /// Completes an async challenge.
    /// </summary>
    /// <param name="callback">Callback that may be specified. Boolean argument of the callback specifies success of the complete operation.</param>
    public void Complete( Action<bool> callback = null )
    {
        SocialPlatform.CompleteChallenge( Id, callback );
    }

    /// <summary>
    /// Invalidates an async challenge.
    /// </summary>
    /// <param name="callback">Callback that may be specified. Boolean argument of the callback specifies success of the invalidate operation.</param>
    public void Invalidate( Action<bool> callback = null )
    {
        SocialPlatform.InvalidateChallenge( Id, callback );
    }

    /// <summary>
    /// Closes an async challenge.
    /// </summary>
    /// <param name="callback">Callback that may be specified. Boolean argument of the callback specifies success of the close operation.</param>
    public void Close( Action<bool> callback = null )
    {
        SocialPlatform.CloseChallenge( Id, callback );
    }

    /// <summary>
    /// Sets the metadata specified with arguments;
    /// </summary>
    /// <param name="name">Name.</param>
    /// <param name="value">Value.</param>
    public void SetMetadata<T>( string name, T value )
    {
        // value must not be null, since its ToString() is called for the log.
        ScreenLog.Log( "SetMetadata( \"" + name + "\", \"" + value.ToString() + "\" )" );

        // Adds the key or replaces its value. Values are stored as object, so value types are
        // boxed.
        if ( Metadata.ContainsKey( name ) )
            Metadata[name] = value;
        else
            Metadata.Add( name, value );
    }

    /// <summary>
    /// Gets the metadata specified by <paramref name="name"/> parameter.
    /// </summary>
    /// <typeparam name="T">Type of the metadata.</typeparam>
    /// <param name="name">Name of the metadata field.</param>
    /// <returns>Meta information stored in the async challenge. The value will need to be casted into corresponding type by the caller.</returns>
    public T GetMetadata<T>( string name )
    {
        // The cast needs the stored runtime type: an int read as long throws InvalidCastException.
        // Fetched metadata is a string (EnsureStringMetadata) or a byte[] (EnsureStreamMetadata).
        if ( Metadata.ContainsKey( name ) )
            return ( T )Metadata[name];
        return default( T );
    }

    /// <summary>
    /// Gets the metadata specified by <paramref name="name"/> parameter or return default value if there is no such metadata.
    /// </summary>
    /// <typeparam name="T">Type of the metadata.</typeparam>
    /// <param name="name">Name of the metadata field.</param>
    /// <param name="defaultValue">The value to be returned if the metadata is not present.</param>
    /// <returns>Meta information stored in the async challenge. The value will need to be casted into corresponding type by the caller.</returns>
    public T GetMetadata<T>( string name, T defaultValue )
    {
        // A missing key is logged as an empty string and returns defaultValue.
        ScreenLog.Log( "GetMetadata<" + typeof( T ) + ">( \"" + name + "\" ) = " + ( Metadata.ContainsKey( name ) ? Metadata[name].ToString() : string.Empty ) );
        if ( Metadata.ContainsKey( name ) )
            return ( T )Metadata[name];
        return defaultValue;
    }
    /// <summary>
    /// Sends the metadata. The metadata is stored with the object and may be sent to be saved on the cloud.
    /// This method saves all existing metadata to the cloud.
    /// </summary>
    /// <param name="callback">Callback that may be specified. Boolean argument of the callback specifies success of the metadata sending operation.</param>
    public void SendMetadata( Action<bool> callback = null )
    {
        // Sends every entry in turn, starting from the first key.
        SendMetadata( 0, callback );
    }

    /// <summary>
    /// Ensures the string metadata that was specified in the <paramref name="names"/> argument. 
    /// Don't call it until the challenge is about to be accepted or completed.
    /// </summary>
    /// <param name="names">Names to be checked.</param>
    /// <param name="callback">Callback that may be specified. Argument of the callback specifies success of the that operation.</param>
    public void EnsureStringMetadata( string[] names, Action callback = null )
    {
        // For null or empty names the callback is never invoked.
        if ( names == null || names.Length == 0 )
            return;

        ObtainStringMetadata( names, 0, callback );
    }

    /// <summary>
    /// Ensures the stream metadata that was specified in the <paramref name="names"/> argument. 
    /// Don't call it until the challenge is about to be accepted or completed.
    /// </summary>
    /// <param name="names">Names to be checked.</param>
    /// <param name="callback">Callback that may be specified. Argument of the callback specifies success of the that operation.</param>
    public void EnsureStreamMetadata( string[] names, Action callback = null )
    {
        if ( names == null || names.Length == 0 )
            return;

        ObtainStreamMetadata( names, 0, callback );
    }

    public void EnsureStreamMetadata( string name, Action callback = null )
    {
        EnsureStreamMetadata( new string[] { name }, callback );
    }

    /// <summary>
    /// Fetches missing names one at a time; each request starts from the previous one's callback.
    /// Names already in Metadata are not fetched again. The callback runs once, after the last
    /// name. A negative index stops without calling it.
    /// </summary>
    private void ObtainStringMetadata( string[] names, int index, Action callback )
    {
        if ( index < 0 )
            return;

        if ( index >= names.Length )
        {
            if ( callback != null )
                callback();
            return;
        }

        if ( !Metadata.ContainsKey( names[index] ) )
        {
            SocialPlatform.GetChallengeMetadata( Id, names[index], delegate( string value )
            {
                ScreenLog.Log( "OBTAIN: " + names[index] + " = " + value );
                // Double quotes are removed, so a fetched "abc" in quotes is stored as abc. value
                // must not be null.
                value = value.Replace( "\"", string.Empty );
                Metadata[names[index]] = value;
                ObtainStringMetadata( names, index + 1, callback );
            } );
        }
        else
            ObtainStringMetadata( names, index + 1, callback );
    }

    private void ObtainStreamMetadata( string[] names, int index, Action callback )
    {
        if ( index < 0 )
            return;

        if ( index >= names.Length )
        {
            if ( callback != null )
                callback();
            return;
        }

        if ( !Metadata.ContainsKey( names[index] ) )
        {
            SocialPlatform.GetChallengeMetadata( Id, names[index], delegate( byte[] value )
            {
                // Stored as raw bytes; read back with GetMetadata<byte[]>.
                Metadata[names[index]] = value;
                ObtainStreamMetadata( names, index + 1, callback );
            } );
        }
        else
            ObtainStreamMetadata( names, index + 1, callback );
    }

    private void SendMetadata( int index, Action<bool> callback )
    {
        // The key list is rebuilt on every step. Adding or removing entries while sending shifts
        // the positions, so an entry can be skipped or sent twice.
        List<string> keys = new List<string>( Metadata.Keys );
        // Once past the last key, or at once when Metadata is empty, success is reported.
        if ( index >= keys.Count )
        {
            if ( callback != null )
                callback( true );
            return;
        }

        string keyToSend = keys[index];
        object valueToSend = Metadata[keyToSend];

        // byte[] values use the binary overload and all others are sent as ToString() text. An int
        // 5 goes out as "5" and comes back as a string.
        byte[] bytes = valueToSend as byte[];
        if ( bytes != null )
        {
            SocialPlatform.SetChallengeMetadata( Id, keyToSend, bytes, delegate( bool success )
            {
                // Stops at the first failure and reports false. Entries sent before it are not
                // rolled back.
                if ( success )
                    SendMetadata( index + 1, callback );
                else if ( callback != null )
                    callback( false );
            } );
        }
        else
        {
            SocialPlatform.SetChallengeMetadata( Id, keyToSend, valueToSend.ToString(), delegate( bool success )
            {
                if ( success )
                    SendMetadata( index + 1, callback );
                else if ( callback != null )
                    callback( false );
            } );
        }
    }

    /// <summary>
    /// Returns a <see cref="System.String"/> that represents the current <see cref="AsyncChallenge"/>.
    /// </summary>
    /// <returns>A <see cref="System.String"/> that represents the current <see cref="AsyncChallenge"/>.</returns>
    public override string ToString()
    {
        // Challenger and Challenged must be non-null here.
        return string.Format( "AsyncChallenge( Id='{0}', Challenger='{1}', Challenged='{2}', Expiration='{3}', State='{4}', Prize='{5}' )",
                              Id, Challenger.GetName(), Challenged.GetName(), ExpirationDate, State, Prize );
    }
}
