/*
 * A graph node that adds or subtracts two integer inputs. InitializePorts creates one return port
 * and two parameter ports and registers them on nodeRef, and GetValue later pulls both inputs and
 * combines them. The chosen operation is saved as an int under "ariType" by ToDict and restored by
 * LoadFromDict.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArithmeticNodeContent : GraphNodeContent
{
    ReturnPort _returnPort;
    ParameterPort _leftInputPort;
    ParameterPort _rightInputPort;
    ArithmeticType _arithmeticType;

    public ArithmeticType arithmeticType { get { return _arithmeticType; } set { _arithmeticType = value; } }

    public ArithmeticNodeContent() {
    }

    public ArithmeticNodeContent(ArithmeticType ariType) {
        _arithmeticType = ariType;
    }

    public override GraphNodePort next {
        get {
            return null;
        }
    }

    public override string GetPainterType() {
        return "ArithmeticNodeContentPainter";
    }

    public override Dictionary<string, object> ToDict() {
        Dictionary<string, object> conDict = base.ToDict();
        conDict.Add("ariType", (int)_arithmeticType);
        return conDict;
    }

    protected override void LoadFromDict(Dictionary<string, object> dict) {
        base.LoadFromDict(dict);
        // The value under "ariType" must be a boxed int. A missing key throws
        // KeyNotFoundException, and a boxed value of another numeric type makes the unboxing cast
        // throw.
        _arithmeticType = (ArithmeticType)((int)dict["ariType"]);
    }

    public override Vector2 nodeSize {
        get {
            return new Vector2(120, nodeHeight);
        }
    }

    private const int nodeHeight = 100;

    public override object GetValue() {
        int toReturn = 0;

        // InitializePorts must run first, because otherwise the port fields are null. Both pulled
        // values are unboxed as int, and any type other than Sum or Difference gives 0. For
        // example, left 7 and right 3 under Difference gives 4.
        switch (_arithmeticType) {
            case ArithmeticType.Sum:
                toReturn = (int)_leftInputPort.PullValue() + (int)_rightInputPort.PullValue();
                break;
            case ArithmeticType.Difference:
                toReturn = (int)_leftInputPort.PullValue() - (int)_rightInputPort.PullValue();
                break;
            default:
                break;
        }

        return toReturn;
    }

    /// <summary>
    /// Gives "+" or "-" for the two operations and an empty string for any other type.
    /// </summary>
    public static string ArithmeticTypeToString(ArithmeticType t) {
        string ret = "";
        switch (t) {
            case ArithmeticType.Sum:
                ret = "+";
                break;
            case ArithmeticType.Difference:
                ret = "-";
                break;
            default:
                break;
        }

        return ret;
    }


    public override void InitializePorts() {
        // With the 120x100 size, the return port sits at (124, 90), and the inputs sit at (-4, 50)
        // and (124, 50).
        _returnPort = new ReturnPort(nodeRef, "Return", new Vector2(nodeSize.x + 4, nodeSize.y - 10), typeof(int));
        _leftInputPort = new ParameterPort(nodeRef, "LeftInput", new Vector2(-4, 50), typeof(int));
        _rightInputPort = new ParameterPort(nodeRef, "RightInput", new Vector2(nodeSize.x + 4, 50), typeof(int));

        nodeRef.RegisterPort(_returnPort);
        nodeRef.RegisterPort(_leftInputPort);
        nodeRef.RegisterPort(_rightInputPort);
    }
}
