using System;
using UnityEngine;

/// <summary>
/// The same checksum scheme for uint. It has no comparisons and no conversion back to uint.
/// </summary>
public class SafeUint
{
	private byte MyCRC;
	private uint _MyValue;

	public SafeUint() : this(0) { }

	public SafeUint(uint initialValue)
	{
		this._MyValue = initialValue;
		this.MyCRC = this.MakeCRC(initialValue);
	}

	public uint Val
	{
		get
		{
			bool flag = this.MyCRC != this.MakeCRC(this._MyValue);
			uint myValue;
			if (flag)
			{
				Application.Quit();
				myValue = 0U;
			}
			else
			{
				myValue = this._MyValue;
			}
			return myValue;
		}
		set
		{
			bool flag = this.MyCRC != this.MakeCRC(this._MyValue);
			if (flag)
			{
				Application.Quit();
			}
			else
			{
				this._MyValue = value;
				this.MyCRC = this.MakeCRC(this._MyValue);
			}
		}
	}

	
	private byte MakeCRC(uint myInt)
	{
		byte[] array = BitConverter.GetBytes(myInt);
		long key = (long)((ulong)array[0] + 2 * (ulong)array[1] + (ulong)array[2] + (ulong)array[3]);
		return (byte)(key % 255);
	}

	
	/// <summary>
	/// uint + int is computed as long and then cast, e.g. Val 5 + (-7) gives -2, not a wrapped
	/// uint.
	/// </summary>
	public static int operator +(SafeUint a, int b)
	{
		return (int)(a.Val + b);
	}

	public static int operator -(SafeUint a, int b)
	{
		return (int)(a.Val - b);
	}

	public static implicit operator SafeUint(uint b)
	{
		return new SafeUint(b);
	}

	public override string ToString()
	{
		return this.Val.ToString();
	}
}
