/*
 * Wraps a float with a one-byte checksum of its bytes. A read that finds the stored value no
 * longer matching the checksum calls Application.Quit and returns 0, and a write in that state
 * calls it and drops the new value. The operators and implicit conversions all go through Val, so
 * every use runs the check.
 */
using UnityEngine;

public class SafeFloat{
	public SafeFloat():this(0) {}
	public SafeFloat(float initialValue){
		_MyValue=initialValue;
		MyCRC=MakeCRC(initialValue);
	}
	
	private byte MakeCRC(float value){
		byte[] bytes=System.BitConverter.GetBytes(value);
		// On a little-endian machine 1f has bytes 00 00 80 3F, giving (0+0+128+63)%255 = 191.
		return (byte)((2*bytes[0]+2*bytes[1]+bytes[2]+bytes[3])%255);
	}
	
	private byte MyCRC;
	private float _MyValue;
	
	public float Val{
		get{
			if(MyCRC!=MakeCRC(_MyValue)){
				Application.Quit();
				return 0;
			}
			return _MyValue;
		}
		set{
			if(MyCRC!=MakeCRC(_MyValue)){
				Application.Quit();
				return;
			}
			_MyValue=value;
			MyCRC=MakeCRC(_MyValue);
		}
	}
	
	public static bool operator <(SafeFloat a,float b){
		return a.Val<b;
	}
	public static bool operator >(SafeFloat a, float b){
		return a.Val>b;
	}
	
	public static float operator +(SafeFloat a,float b){
		return a.Val+b;
	}
	public static float operator -(SafeFloat a,float b){
		return a.Val-b;
	}
	public static float operator /(SafeFloat a,float b){
		return a.Val/b;
	}
	
	public static implicit operator SafeFloat(float a){
		return new SafeFloat(a);
	}
	public static implicit operator float(SafeFloat a){
		return a.Val;
	}
	public override string ToString (){
		return Val.ToString();
	}
}
