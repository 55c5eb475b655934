/*
 * Holds an int together with a one-byte checksum of it. Every read and write recomputes the
 * checksum from the stored value and quits the application on a mismatch, returning 0 from a read.
 * The operators and implicit conversions all go through Val, so they pass through the same check.
 */
using System;
using UnityEngine;

public class SafeInt
{
	private byte MyCRC;
	private int _MyValue;

	public SafeInt():this(0) { }

	public SafeInt(int initialValue)
	{
		_MyValue = initialValue;
		MyCRC = MakeCRC(initialValue);
	}

	public int Val
	{
		get
		{
			if (MyCRC != MakeCRC(_MyValue))
			{
				Application.Quit();
				return 0;
			}
			return _MyValue;
		}
		set
		{
			if (MyCRC != MakeCRC(_MyValue))
			{
				Application.Quit();
				return;
			}
			// The check runs against the old value, so a write cannot repair a mismatch.
			_MyValue = value;
			MyCRC = MakeCRC(_MyValue);
		}
	}
	
	private byte MakeCRC(int myInt)
	{
		byte[] b = BitConverter.GetBytes(myInt);
		// Little-endian example: 300 has bytes 44, 1, 0, 0, so key = 44 + 2 = 46 and the checksum
		// is 46. For -1, key = 1275 and 1275 % 255 = 0.
		long key = b[0] + 2 * b[1] + b[2] + b[3];
		return (byte)(key % 255);
	}

	
	public static bool operator ==(SafeInt a, int b)
	{
		return a.Val == b;
	}

	public static bool operator !=(SafeInt a, int b)
	{
		return ! (a.Val == b);
	}


	/// <summary>
	/// Both operands are dereferenced through Val, so neither may be null.
	/// </summary>
	public static bool operator ==(SafeInt a, SafeInt b)
	{
		return a.Val == b.Val;
	}
	
	public static bool operator !=(SafeInt a, SafeInt b)
	{
		return !(a.Val == b.Val);
	}
	
	public static bool operator <(SafeInt a, int b)
	{
		return a.Val < b;
	}
	
	public static bool operator >(SafeInt a, int b)
	{
		return a.Val > b;
	}
	
	public static float operator /(SafeInt a, float b)
	{
		return a.Val / b;
	}
	
	public static int operator +(SafeInt a, int b)
	{
		return a.Val + b;
	}
	
	public static int operator -(SafeInt a, int b)
	{
		return a.Val - b;
	}
	
	public static implicit operator SafeInt(int a) { return new SafeInt(a); }
	
	public static implicit operator int(SafeInt a) { return a.Val; }

	public override string ToString()
	{
		return Val.ToString();
	}
}
