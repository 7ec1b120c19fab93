using System.Collections;

using UnityEngine;

/// <summary>
/// Аниматор игрока для бросания кубиков.
/// </summary>
public class BlackJackPlayerDiceThrower : BlackJackDiceThrower
{
	/// <summary>
	/// Название стейта анимации для бросания кубиков.
	/// </summary>
	protected const string DiceThrowStateAnimName = "ThrowingFly";

	/// <summary>
	/// Стол, за которым кидаются кубики.
	/// </summary>
	[SerializeField]
	private Transform m_table;
	/// <summary>
	/// Позиция и ротация, на которую кидаются кубики.
	/// </summary>
	[SerializeField]
	private Transform m_destination;

	/// <summary>
	/// Скорость броска кубиков.
	/// </summary>
	[SerializeField]
	private float m_diceSpeed = 50.0f;
	/// <summary>
	/// Скорость вращения кубиков, пока они летят.
	/// </summary>
	[SerializeField]
	private float m_rotateSpeed = 65.0f;

	/// <summary>
	/// Дистанция от точки вылета кубиков до точки, куда они прилетают.
	/// </summary>
	private float m_destDistance = 1.0f;

	/// <summary>
	/// Проинициализировать вспомогательные переменные.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Measured once, so the throw distance stays fixed even though the coroutine later moves
		// m_destination itself.
		m_destDistance = (m_destination.position - m_table.position).magnitude;
	}

	/// <summary>
	/// Сбросить все настройки к значениям по умолчанию.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();

		m_table = null;
		m_destination = null;
	}

	/// <summary>
	/// При броске одного кубика игрком.
	/// </summary>
	/// <param name="val">Выпавшее значение.</param>
	protected override void OnDiceThrew(int val)
	{
		StartCoroutine(OnDicesThrewEnum(val,
			-1, 1, 0, m_oneDice, m_firstDice, null));
	}

	/// <summary>
	/// При броске игроком двух кубиков.
	/// </summary>
	/// <param name="firstVal">Число на первом кубике.</param>
	/// <param name="secondVal">Число на втором кубике.</param>
	protected override void OnDicesThrew(int firstVal, int secondVal)
	{
		StartCoroutine(OnDicesThrewEnum(firstVal, secondVal,
			1, 6, m_twoDices, m_secondDice, m_thirdDice));
	}

	/// <summary>
	/// Отрисовать на сцене линии, обозначающие точку вылета и точку броска кубиков.
	/// </summary>
	private void Update()
	{
		Debug.DrawLine(m_table.position, m_diceStartPosition.position, Color.green);
		Debug.DrawLine(m_table.position, m_destination.position, Color.red);
	}

	/// <summary>
	/// Отрисовать на экране вспомогательную информацию.
	/// </summary>
	private void OnGUI()
	{
		var l = Quaternion.LookRotation(m_destination.position - m_table.position);

		GUILayout.Label("y " + l.y);
	}

	/// <summary>
	/// Бросить кубики.
	/// </summary>
	/// <param name="firstVal">Значение одного кубика.</param>
	/// <param name="secVal">Значение другого кубика.</param>
	/// <param name="firstDef">Значение по умолчанию, если используется только один кубик.</param>
	/// <param name="secDef">Значение по умолчанию для второго кубика.</param>
	/// <param name="anim">Аниматор.</param>
	/// <param name="firstDice">Первый кубик.</param>
	/// <param name="secDice">Второй кубик.</param>
	/// <returns>Корутина.</returns>
	private IEnumerator OnDicesThrewEnum(int firstVal, int secVal,
		int firstDef, int secDef, Animator anim, Transform firstDice, Transform secDice)
	{
		// Place the landing point m_destDistance from the table centre along the line toward the
		// launch point, so dice always land on the thrower's side.
		m_destination.position = Vector3.MoveTowards(m_table.position, m_diceStartPosition.position, m_destDistance);
		// Flatten to the table plane in local space; otherwise the landing height would follow the
		// launch point's height.
		var locPos = m_destination.localPosition;
		locPos.y = 0.0f;
		m_destination.localPosition = locPos;

		// Face the landing point toward the table centre; only the yaw is kept below so the dice
		// stay upright on the table.
		m_destination.rotation = Quaternion.LookRotation(m_table.position - m_destination.position);
		// сделать кубики перпендикулярными столу
		m_destination.localEulerAngles = new Vector3(0.0f, m_destination.localEulerAngles.y, 0.0f);

		var time = 0.0f;
		var startPos = m_diceStartPosition.position;
		var destPos = m_destination.position;

		// отключить кубики и аниматор и расположить объект над местом вылета кубиков
		m_oneDice.gameObject.SetActive(false);
		m_twoDices.gameObject.SetActive(false);
		// The root starts at the launch point with the final rotation, so only position changes
		// during flight.
		m_dicesRoot.transform.position = m_diceStartPosition.position;
		m_dicesRoot.rotation = m_destination.rotation;
		// включить аниматор, но не запускать анимацию
		anim.gameObject.SetActive(true);
		// Speed zero keeps the animator on its first frame while the root is moved by code.
		anim.speed = 0.0f;

		var dist = (destPos - startPos).magnitude;
		// Flight time in seconds; for example 10 units at speed 50 gives 0.2 s. A zero speed makes
		// this infinite and the loop never ends.
		var reqTime = dist / m_diceSpeed;
		var curTime = 0.0f;

		// A do-while so at least one frame is drawn even when the distance is zero (then curTime
		// is NaN and the loop exits after one pass).
		do
		{
			// curTime can pass 1 on the last frame; Lerp clamps it, so the root ends exactly on
			// destPos.
			curTime = time / reqTime;
			m_dicesRoot.position = Vector3.Lerp(startPos, destPos, curTime);
			// Rotation is per frame, not per second, so spin speed depends on frame rate.
			firstDice.Rotate(Vector3.left, m_rotateSpeed);
			// secVal of -1 marks a single-die throw, where secDice is null.
			if (secVal != -1)
			{
				secDice.Rotate(Vector3.left, m_rotateSpeed);
			}
			yield return 0;
			time += Time.deltaTime;
		} while (curTime < 1.0f);

		// The landing animation starts only after the flight reaches the destination.
		anim.Play(DiceThrowStateAnimName);
		anim.speed = 1.0f;

		// Final faces are set after flight so the spinning does not overwrite them.
		RotateDice(firstDice, firstDef, firstVal);
		if (secVal != -1)
		{
			RotateDice(secDice, secDef, secVal);
		}
	}
}
