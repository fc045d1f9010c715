namespace EvroTra.XRechnung.Common.DataAnnotations
{
    /// <summary>
    /// Required once the named percentage field is chosen: an amount or basis is needed to go
    /// with a percentage.
    /// </summary>
    public class RequiredNotNullAttribute : RequiredWhenAttribute
    {
        public RequiredNotNullAttribute(string otherProperty) : base(otherProperty)
        {
        }
    }
}
