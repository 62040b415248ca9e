namespace SecondLife.Definition.ConstantVariable
{
    /// <summary>
    /// The namespace's name as a type, for the callers that import this namespace and write
    /// ConstantVariable.Constant.LocStr.OK: Constant under that name.
    /// </summary>
    public static class ConstantVariable
    {
        /// <summary>Constant (its nested classes are inherited), reached as ConstantVariable.Constant.</summary>
        public abstract class Constant : global::SecondLife.Definition.ConstantVariable.Constant
        {
        }
    }
}
