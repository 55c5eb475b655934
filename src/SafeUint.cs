/*
 * Holds a uint beside a one-byte checksum that the getter and setter recheck. On a mismatch the
 * application quits, reads return 0, and writes are dropped. The checksum weights the second byte
 * double and reduces the sum modulo 255.
 */
using System;
using UnityEngine;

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
			if (this.MyCRC != this.MakeCRC(this._MyValue))
			{
				Application.Quit();
				return 0U;
			}
			return this._MyValue;
		}
		set
		{
			if (this.MyCRC != this.MakeCRC(this._MyValue))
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

	
	private byte MakeCRC(uint value)
	{
		byte[] array = BitConverter.GetBytes(value);
		long key = array[0] + 2 * array[1] + array[2] + array[3];
		return (byte)(key % 255);
	}

	
	public static int operator +(SafeUint a, int b)
	{
		// A uint plus an int is computed as a long, then cast to int, so results above
		// int.MaxValue wrap.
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
