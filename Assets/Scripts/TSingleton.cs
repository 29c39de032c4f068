using System;

//================================================================================
//TSingleton
//================================================================================
/// <summary>
/// Base of the managers that exist once. Instance makes the object on first use through its
/// private constructor, so no other instance can be made.
/// </summary>
public class TSingleton<T> where T : class
{
	private static T m_kInstance;
	private static readonly object m_kLock = new object();

	protected TSingleton()
	{
	}

	public static T Instance
	{
		get
		{
			// Web callbacks can ask from a pool thread, so the first creation is locked.
			if (m_kInstance == null)
			{
				lock (m_kLock)
				{
					if (m_kInstance == null)
					{
						m_kInstance = (T)Activator.CreateInstance(typeof(T), true);
					}
				}
			}
			return m_kInstance;
		}
	}
}
