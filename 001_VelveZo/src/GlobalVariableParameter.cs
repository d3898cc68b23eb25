using System;

/// <summary>
/// The name of a GlobalVariableManager variable of the given type (bool, int, float or string).
/// </summary>
public class GlobalVariableParameter : StringParameter
{
    public GlobalVariableParameter(string paramName, string val, Type varType) : base(paramName, val ?? "") {
    }
}
