/*
 * Reports a mine purchase to quests; all else is inherited.
 */
using LitJson;

public class Mine : Unit
{
	private JsonData _unitInfo;

	public override void AfterPurchase()
	{
		QuestManager.instance.CheckAction("mine", "buy", sid, 1);
	}
}
