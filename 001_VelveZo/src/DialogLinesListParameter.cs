using System;
using System.Collections;

/// <summary>
/// A list of line keys of the command's dialog package.
/// </summary>
public class DialogLinesListParameter : ListParameter
{
    public DialogLinesListParameter(string paramName, IList val, Type valType) : base(paramName, val, valType) {

    }
}
