namespace System.Diagnostics.CodeAnalysis
{
    #if !NETSTANDARD2_1
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.ReturnValue, Inherited = false)]
	sealed class NotNullAttribute : Attribute
	{}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.ReturnValue, AllowMultiple = true, Inherited = false)]
	sealed class NotNullIfNotNullAttribute : Attribute
	{
        public NotNullIfNotNullAttribute(string parameterName) => this.ParameterName = parameterName;

        public string ParameterName { get; }
    }
#endif
}
