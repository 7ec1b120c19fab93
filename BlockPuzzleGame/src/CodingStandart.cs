/*
 * Sample MonoBehaviour showing naming and layout conventions: constants, enums, events, m_ and s_
 * fields, and Unity message methods. Handlers are subscribed in OnEnable, removed in OnDisable and
 * fired once from Start.
 */
using System;
using UnityEngine;

public class CodingStandart : MonoBehaviour
{
	public const string ConstString = "ConstStringValue";

	public enum SomeEnum
	{
		FirstEnumMember,
		SecondEnumMember,
		ThirdEnumMember
	}

	public event Action<float> EventFloatAction;

	public Action<int> EventIntAction;

	[SerializeField]
	float m_floatVariable;

	float m_myPrivateFloat;

	readonly int m_readonlyIntVar = 8;

	static int s_staticIntVar = 9; // use s_ prefix

	private event Action EventSomeAction;

	public float FloatVariable { get { return m_floatVariable; } set { m_floatVariable = value; } }

	protected void Awake()
	{
	}

	protected void Start()
	{
		// Both events have handlers by now, because OnEnable runs before Start.
		EventSomeAction.SafeInvoke();
		EventFloatAction.SafeInvoke(5.0f);
	}

	protected void Update()
	{
	}

	/// <summary>
	/// Called by the editor on Reset, restoring the serialized default.
	/// </summary>
	protected void Reset()
	{
		m_floatVariable = 1.0f;
	}

	protected void OnEnable()
	{
		EventSomeAction += OnSomeActionPrivate;
		EventFloatAction += OnFloatAction;
	}

	protected void OnDisable()
	{
		EventFloatAction -= OnFloatAction;
		EventSomeAction -= OnSomeActionPrivate;
	}

	void OnSomeActionPrivate()
	{
		s_staticIntVar = 2;
		// Adds the numbers before converting to text, e.g. 0 + 2 + 8 logs "10".
		Debug.Log(m_myPrivateFloat + s_staticIntVar + m_readonlyIntVar);
	}

	void OnFloatAction(float value)
	{
		if (value > 0.0f)
			Debug.Log("New value > 0.0"); // braces not needed for single condition
	}
}
