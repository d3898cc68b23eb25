/*
 * An output port on a graph node that exposes the owning node's value together with its declared
 * type. Its link checks mirror ParameterPort's, so a link is only allowed when both sides agree.
 * GetValue re-reads the node's content on every call until SetStoredValue has been called. From
 * then on, the stored value is kept and returned instead.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;

public class ReturnPort : GraphNodePort {
    private System.Type _returnType;
    private object _storedReturnValue;
    private bool _store;

    public System.Type returnType {
        get { return _returnType; }
    }

    public override Vector2 size {
        get {
            return new Vector2(20, 20);
        }
    }

    public override string icon {
        get {
            if(typeof(string).IsAssignableFrom(_returnType)) return "output_string.psd";
            if(typeof(int).IsAssignableFrom(_returnType)) return "output_int.psd";
            if(typeof(float).IsAssignableFrom(_returnType)) return "output_float.psd";
            if(typeof(bool).IsAssignableFrom(_returnType)) return "output_bool.psd";
            if(typeof(UnityEngine.Object).IsAssignableFrom(_returnType)) return "output_object.psd";
            if(typeof(IList).IsAssignableFrom(_returnType)) return "output_list.psd";
            if(typeof(System.Enum).IsAssignableFrom(_returnType)) return "output_enum.psd";

            return base.icon;
        }
    }

    public ReturnPort(GraphNode node, string portName, Vector2 offst, System.Type retType) : base(node, portName, offst) {
        _returnType = retType;
        // DBNull.Value marks "nothing stored", because null can be a real return value.
        _storedReturnValue = System.DBNull.Value;
    }

    public override bool IsConnectionValidTo(GraphNodePort port) {
        // Unlike ParameterPort, this side has no connectionCount limit, so one return can feed
        // many parameters.
        if(typeof(ParameterPort).IsAssignableFrom(port.GetType())) {

            //typecast from int to float
            if(((ParameterPort)port).parameterType == typeof(float) && _returnType == typeof(int)) {
                return true;
            }

            if(typeof(UnityEngine.Object).IsAssignableFrom(_returnType)) {

                //return is a parent of the required object
                if(((ParameterPort)port).parameterType.IsAssignableFrom(_returnType)) {
                    return true;
                }
                //if the return is a component of the required object, equate
                else if(typeof(UnityEngine.Component).IsAssignableFrom(_returnType) && typeof(UnityEngine.Component).IsAssignableFrom( ((ParameterPort)port).parameterType) ) {
                    return true;
                }
            }

            //return is a parent of the required object
            if(((ParameterPort)port).parameterType.IsAssignableFrom(_returnType)) {
                return true;
            }
        }
        return false;
    }

    public override Color GetConnectionColor(int i) {
        if( i < connectionCount) {
            //show color orange for component interactions
            if( typeof(UnityEngine.Object).IsAssignableFrom(_returnType) && !((ParameterPort)GetConnection(i)).parameterType.IsAssignableFrom(_returnType)) {
                return new Color(1.0f,0.65f,0.0f);
            }
        }

        return base.GetConnectionColor(i);
    }

    public override Texture GetConnectionIcon(int i) {
        return base.GetConnectionIcon(i);
    }

    /// <summary>
    /// Before SetStoredValue, _store is false, so each call asks selfNode.content again and
    /// overwrites the cache. After SetStoredValue(5), every call returns 5 without asking. After
    /// SetStoredValue(DBNull.Value), the next call reads the node once and then keeps that result.
    /// </summary>
    public object GetValue() {
        //store the value so we don't have to keep pinging dynamically
        if(_storedReturnValue == System.DBNull.Value || !_store) {
            _storedReturnValue = selfNode.content.GetValue();
        }
        return _storedReturnValue;
    }

    /// <summary>
    /// Nothing in this class resets _store, so the port stays in stored mode from the first call
    /// onward.
    /// </summary>
    public void SetStoredValue(object val) {
        _storedReturnValue = val;
        _store = true;

    }

}
