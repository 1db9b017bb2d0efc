using System;
using UnityEngine;
using System.Text.RegularExpressions;
using RenreTo.Persistence;

/// <summary>
/// Model to the entiy Color
/// </summary>
[DBTable(false)]
public class DBColor {

    [DBField(Primary=true)]
    private int id;

    [DBField()]
    private int vehicleId;
    
    [DBField()]
    private string color;

    [NonEncryptable]
    [DBField()]
    private string checksum;
	
	/// <summary>
	/// Initializes a new instance of the <see cref="DBColor"/> class.
	/// </summary>
	public DBColor () {
        this.vehicleId = 0;
        // Black, the same value the getter falls back to for text it cannot read.
        this.color = "#000000";
    }

	/// <summary>
	/// Gets the identifier.
	/// </summary>
	/// <value>The identifier.</value>
	public int Id {
		get {return this.id;}
	}

    /// <summary>
	/// Gets the vehicle identifier.
	/// </summary>
	/// <value>The vehicle identifier.</value>
	public int VehicleId {
		get {return this.vehicleId;}
        set { this.vehicleId = value; }
	}

	/// <summary>
	/// Gets or sets the color.
	/// </summary>
	/// <value>The color.</value>
	public Color Color {
		get {
			// Text that doesn't match "#" followed by six word characters gives black instead of
			// throwing.
			string pattern = @"\#\w{6}";
			Regex r = new Regex( pattern, RegexOptions.IgnoreCase );
			if( !r.IsMatch( this.color ) )
			{
				return Color.black;
			}
			
			// Each pair of hex digits is scaled to 0..1. For example, "#FF8000" gives r 1, g
			// 128/255 ≈ 0.502 and b 0.
			float r1 = Convert.ToInt32( this.color.Substring(1,2), 16 ) / 255.0f;
			float g = Convert.ToInt32( this.color.Substring(3,2), 16 ) / 255.0f;
			float b = Convert.ToInt32( this.color.Substring(5,2), 16 ) / 255.0f;

			return new Color( r1, g, b );
		}
		set {
			// Alpha is dropped. Each channel is rounded to 0..255 and written as two uppercase hex
			// digits, so r 0.5 becomes 128, written "80".
			int rInt = Mathf.RoundToInt( value.r * 255 );
			int gInt = Mathf.RoundToInt( value.g * 255 );
			int bInt = Mathf.RoundToInt( value.b * 255 );

			this.color = string.Format( "#{0}{1}{2}", rInt.ToString("X2"), gInt.ToString("X2"), bInt.ToString("X2") );
            Debug.Log( this.color );
		}
	}
}
