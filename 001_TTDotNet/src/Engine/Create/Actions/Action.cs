namespace TTDotNet.Engine.Create.Actions
{
    /// <summary>
    /// Base of the game actions. Declared in this namespace so that the actions derive from it and
    /// not from System.Action.
    /// </summary>
    public abstract class Action
    {
        /// <summary>
        /// Carries out the action.
        /// </summary>
        public abstract void DoAction();
    }
}
