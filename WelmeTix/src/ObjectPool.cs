/*
 * Reuses instances of T: the constructor builds initCount of them up front, GetInstance takes the
 * most recently returned one or builds a new one when the pool is empty, and ReturnInstance puts
 * one back unless the pool already holds maxCount. DeInit passes every pooled instance to the
 * destructor, last in first. The list is not locked.
 */
using System;
using System.Collections.Generic;

namespace WelmeTix
{
	public class ObjectPool<T>
	{
		public ObjectPool(int initCount, Func<T> constructor, Action<T> destructor)
			: this(initCount, DefaultMaxCount, constructor, destructor)
		{
		}

		public const int DefaultMaxCount = 100;

		private readonly List<T> m_instances = new List<T>();
		private readonly Func<T> m_constructor;
		private readonly Action<T> m_destructor;
		private readonly int m_maxCount;

		public ObjectPool(int initCount, int maxCount, Func<T> constructor, Action<T> destructor)
		{
			Assert.TestStrong(constructor != null, "Constructor is null");
			m_constructor = constructor;

			Assert.TestStrong(destructor != null, "Destructor is null");
			m_destructor = destructor;

			for (var i = 0; i < initCount; ++i)
			{
				var newInstance = m_constructor();

				m_instances.Add(newInstance);
			}

			m_maxCount = maxCount;
		}

		public void DeInit()
		{
			while (m_instances.Count > 0)
			{
				m_destructor(m_instances[m_instances.Count - 1]);
				m_instances.RemoveAt(m_instances.Count - 1);
			}
		}

		public T GetInstance()
		{
			if (m_instances.Count > 0)
			{
				var result = m_instances[m_instances.Count - 1];
				m_instances.RemoveAt(m_instances.Count - 1);

				return result;
			}

			return m_constructor();
		}

		public void ReturnInstance(T inst)
		{
			Assert.Test(!m_instances.Contains(inst), "Try return same instance");

			// An instance returned to a full pool is dropped without calling the destructor.
			if (m_instances.Count < m_maxCount)
			{
				m_instances.Add(inst);
			}
		}
	}
}
