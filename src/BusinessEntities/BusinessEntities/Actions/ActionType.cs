namespace PrireNor.PM.BusinessEntities.Actions
{
    /// <summary>
    /// Kind of an action
    /// </summary>
    public enum ActionType
    {
        Form,
        Spreadsheet,
        Entity,
        Rule
    }
}
