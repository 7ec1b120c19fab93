namespace WelmeTix
{
	/// <summary>
	/// Created on the first read of Instance. The instance is stored before Init runs, so Init may
	/// read Instance. A T that does not derive from Singleton&lt;T&gt; is only created.
	/// </summary>
	public abstract class Singleton<T> where T : class, new()
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new T();

					var singleton = s_instance as Singleton<T>;
					if (singleton != null)
						singleton.Init();
				}

				return s_instance;
			}
		}

		protected virtual void Init()
		{
		}

		protected virtual void DeInit()
		{
		}
	}
}
