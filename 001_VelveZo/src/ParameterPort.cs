/*
 * An input port on a graph node that takes at most one link, from a ReturnPort, and reads its
 * value on demand. The parameter type picks the icon, decides which return types may connect, and
 * colors Component-to-Component links orange. PullValue asks the connected ReturnPort for its
 * value. When a Component parameter receives a different Component, PullValue looks up the
 * required component by type name on that component's GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;


public class ParameterPort : GraphNodePort {
    private System.Type _parameterType;

    public System.Type parameterType {
        get { return _parameterType; }
    }

    public override string icon {
        get {
            // Checks run in order and the first match wins. A List<int> parameter gets input_list,
            // and a type that matches none of them falls back to the base icon.
            if(typeof(string).IsAssignableFrom(_parameterType)) return "input_string.psd";
            if(typeof(int).IsAssignableFrom(_parameterType)) return "input_int.psd";
            if(typeof(float).IsAssignableFrom(_parameterType)) return "input_float.psd";
            if(typeof(bool).IsAssignableFrom(_parameterType)) return "input_bool.psd";
            if(typeof(UnityEngine.Object).IsAssignableFrom(_parameterType)) return "input_object.psd";
            if(typeof(IList).IsAssignableFrom(_parameterType)) return "input_list.psd";
            if(typeof(System.Enum).IsAssignableFrom(_parameterType)) return "input_enum.psd";

            return base.icon;
        }
    }

    public override Vector2 size {
        get {
            return new Vector2(20, 20);
        }
    }

    /// <summary>
    /// The cast expects mainConnection to be a ReturnPort, which is the only port type
    /// IsConnectionValidTo accepts.
    /// </summary>
    public ReturnPort returnConnection {
        get {
            if(mainConnection!= null) {
                return (ReturnPort)mainConnection;
            }
            return null;
        }
    }

    public ParameterPort(GraphNode node, string portName, Vector2 offst, System.Type paramType) : base(node, portName, offst){
        _parameterType = paramType;
    }

    public override bool IsConnectionValidTo(GraphNodePort port) {
        // Requiring connectionCount to be 0 limits a parameter to a single incoming return.
        if(typeof(ReturnPort).IsAssignableFrom(port.GetType()) && connectionCount == 0) {

            //typecast from int to float
            if( ((ReturnPort)port).returnType == typeof(int) && _parameterType == typeof(float) ) {
                return true;
            }

            //if they dont immediately match then keep checking if its an object
            if(typeof(UnityEngine.Object).IsAssignableFrom(_parameterType)) {
                //otherwise check to see if the return is a parent of the required object
                if(_parameterType.IsAssignableFrom(((ReturnPort)port).returnType)) {
                    return true;
                }
                else if(typeof(UnityEngine.Component).IsAssignableFrom(_parameterType) && typeof(UnityEngine.Component).IsAssignableFrom(((ReturnPort)port).returnType)) {
                    return true;
                }
            }

            //otherwise check to see if the return is a parent of the required object
            if(_parameterType.IsAssignableFrom(((ReturnPort)port).returnType)) {
                return true;
            }
        }
        return false;
    }

    public override Color GetConnectionColor(int i) {
        if( i < connectionCount) {
            //show color orange for component interactions
            if( typeof(UnityEngine.Object).IsAssignableFrom(_parameterType) && !_parameterType.IsAssignableFrom( ((ReturnPort)GetConnection(i)).returnType)) {
                return new Color(1.0f,0.65f,0.0f);
            }
        }
        
        return base.GetConnectionColor(i);
    }

    public override Texture GetConnectionIcon(int i) {
        return base.GetConnectionIcon(i);
    }

    /// <summary>
    /// Returns null when nothing is connected. Otherwise the value passes through unchanged, unless
    /// an Object parameter gets a value of a type it cannot take.
    /// </summary>
    public object PullValue() {

        if(returnConnection != null) {

            object returnVal =  returnConnection.GetValue();

            //if they dont immediately match then keep checking if its an object
            if(returnVal != null && typeof(UnityEngine.Object).IsAssignableFrom(_parameterType)) {
                if(!_parameterType.IsAssignableFrom(returnVal.GetType())) {
                    if(typeof(UnityEngine.Component).IsAssignableFrom(_parameterType)) {
                        // The lookup goes by the type's short name on the returned component's
                        // GameObject. It yields null if no such component exists.
                        return ((Component)returnVal).GetComponent(_parameterType.Name);
                    }
                    else {
                        // A non-Component Object parameter cannot be converted, so a mismatched
                        // value becomes null.
                        return null;
                    }
                }
            }

            return returnVal;
        }
        return null;
    }

}
