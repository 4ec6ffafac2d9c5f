/*
 * Plain data holders for help requests. OnHelpParameter carries a quest id, JSON, a Unit, a
 * collect flag and an OnHelpParameterNew holding the action and window types. Its ToString lists
 * four of the fields, one per line, and leaves out HelpParam.
 */
using LitJson;
using SearchUnit;
using System.Text;

public class OnHelpParameter
{
    public string QuestID { get; set; }
    public JsonData jsonData { get; set; }
    public Unit Unit { get; set; }
    public bool Collect { get; set; }
    public OnHelpParameterNew HelpParam { get; set; }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("\nQuestID:" + this.QuestID);
        sb.Append("\njsonData:" + this.jsonData);
        sb.Append("\nUnit:" + this.Unit);
        sb.Append("\nCollect:" + this.Collect);
        return sb.ToString();
    }
}

public class OnHelpParameterNew
{
    public ActionEnum ActionType { get; set; }
    public WindowsHelperEnum WindowOpenType { get; set; }
}
