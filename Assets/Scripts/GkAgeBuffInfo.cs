using UnityEngine;


// 나이 버프 정보
public class GkAgeBuffInfo
{
	public int nAge = 0;		// 나이 수치
	public int nBuffType = 0;	// 버프 종류(도움, 체력, 힘, 민첩, 건강, 운)

	/// <summary>
	/// Stores an age value together with its buff type code.
	/// </summary>
	public GkAgeBuffInfo(int age, int bufftype)
	{
		this.nAge = age;
		this.nBuffType = bufftype;
	}
}
