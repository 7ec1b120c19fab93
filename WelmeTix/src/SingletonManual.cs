namespace WelmeTix
{
	/// <summary>
	/// The instance is set by hand; setting it de-initialises the previous one and initialises the new one.
	/// </summary>
	public abstract class SingletonManual<T> where T : SingletonManual<T>
	{
		private static T s_instance;

		public static T Instance
		{
			get { return s_instance; }
			set
			{
				if (s_instance == value)
					return;

				if (s_instance != null)
					s_instance.DeInit();

				s_instance = value;

				if (s_instance != null)
					s_instance.Init();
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
