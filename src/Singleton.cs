/// <summary>
/// Lazily creates one shared T on the first read of instance, using its parameterless constructor.
/// </summary>
public class Singleton<T> where T : new()
{
	protected static T m_Instance;
	public static T instance
	{
		get
		{
			if (m_Instance == null)
                m_Instance = new T();

			return m_Instance;
		}
	}
}
