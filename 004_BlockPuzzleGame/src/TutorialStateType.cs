using TMG;

/// <summary>
/// Values run in step order; T_12_3 is not present, and None sits last rather than at 0.
/// </summary>
public enum TutorialStateType
{
	T_0_1 = 0,
	T_0_2,
	T_1,
	T_2,
	T_3,
	T_4,
	T_5,
	T_6,
	T_7,
	T_8,
	T_9,
	T_10,
	T_11,
	T_12_0,
	T_12_1,
	T_12_2,
	T_12_4,
	T_13,
	T_14,
	T_15,
	T_15_1,
	T_15_2,
	T_16,
	T_17,
	T_17_1,
	T_17_2,
	T_17_3,
	T_18,
	T_19,
	T_20_1,
	T_20_2,
	T_20_3,
	T_20_4,
	T_20_5,
	T_20_6,
	T_21,
	T_22,
	T_22_1,
	T_23,
	None
}
