/*
 * Defines small serializable message classes that carry game state and player input: map toggling,
 * panning and zoom, stick movement, radio and tape-player state, and dialogue choices. Each class
 * derives from CloudMessage with itself as the type argument. Data lives in public fields, and
 * each Set method only copies its arguments into those fields. Classes with no fields of their own
 * carry nothing beyond their type.
 */
using SELTEZA.CloudMessaging;
using System;
using UnityEngine;

namespace Oxenfree.Shared
{
    [Serializable]
    public class MapInputEnabledCloudMessage : CloudMessage<MapInputEnabledCloudMessage>
    {
        public bool enabled;
    }


    [Serializable]
    public class MapToggleMessage : CloudMessage<MapToggleMessage>
    {

    }

    [Serializable]
    public class MapPanMessage : CloudMessage<MapPanMessage>
    {
        /// <summary>
        /// Value is rebuilt from x and y on every read and is excluded by JsonIgnore, so only the
        /// two float fields are written to JSON. The vector is changed only through Set.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public Vector2 Value { get { return new Vector2(x, y); } }

        public float x;
        public float y;

        /// <summary>
        /// Splits the vector into its components; for example, Set(new Vector2(0.5f, -1f)) stores x
        /// = 0.5 and y = -1, and Value then returns (0.5, -1).
        /// </summary>
        public void Set(Vector2 inValue)
        {
            this.x = inValue.x;
            this.y = inValue.y;
        }
    }

    [Serializable]
    public class MapZoomMessage : CloudMessage<MapZoomMessage>
    {
        public float zoom;
    }

    [Serializable]
    public class MoveInputMessage : CloudMessage<MoveInputMessage>
    {
        [Newtonsoft.Json.JsonIgnore]
        public Vector2 Value { get { return new Vector2(x, y); } }

        /// <summary>
        /// Only SetIsLeftStick writes this flag; Set leaves it unchanged, so a reused instance
        /// keeps whichever stick it last reported.
        /// </summary>
        public bool isLeftStick;
        public float x;
        public float y;

        public void Set(Vector2 inValue)
        {
            this.x = inValue.x;
            this.y = inValue.y;
        }
        public void SetIsLeftStick(bool _leftstick)
        {
            isLeftStick = _leftstick;
        }
    }


    [Serializable]
    public class GlowingObjectCloudMessage : CloudMessage<GlowingObjectCloudMessage>
    {
        public float distance;
        public float intensity;
        public float stationR;
        public float stationG;
        public float stationB;


        /// <summary>
        /// Set leaves the station colour untouched and SetStationColor leaves distance and
        /// intensity untouched, so a full update needs both calls; on a new instance, unset fields
        /// stay 0.
        /// </summary>
        public void Set(float distance, float intensity)
        {
            this.distance = distance;
            this.intensity = intensity;
        }

        public void SetStationColor(float r, float g, float b)
        {
            this.stationR = r;
            this.stationG = g;
            this.stationB = b;
        }
    }

    [Serializable]
    public class FrequencyCloudMessage : CloudMessage<FrequencyCloudMessage>
    {
        public float frequency;

        public void Set(float _frequency)
        {
            this.frequency = _frequency;
        }
    }

    [Serializable]
    public class TextCloudMessage : CloudMessage<TextCloudMessage>
    {
        public string message;

        public void Set(string _message)
        {
            this.message = _message;
        }
    }

    [Serializable]
    public class RadioEnabledMessage : CloudMessage<RadioEnabledMessage>
    {
        public bool radioEnabled;

        public void Set(bool radioOn)
        {
            this.radioEnabled = radioOn;
        }
    }

    [Serializable]
    public class RadioTypeCloudMessage : CloudMessage<RadioTypeCloudMessage>
    {
        public bool hasSuperRadio;

        public void Set(bool hasSuperRadio)
        {
            this.hasSuperRadio = hasSuperRadio;
        }
    }

    [Serializable]
    public class RadioTunePositionCloudMessage : CloudMessage<RadioTunePositionCloudMessage>
    {
        public float rotation;

        public void Set(float rotation)
        {
            this.rotation = rotation;
        }
    }

    [Serializable]
    public class InteractableReadyToUseCloudMessage : CloudMessage<InteractableReadyToUseCloudMessage>
    {
        public bool isTraversal;
        public bool isReady;

        /// <summary>
        /// Because isTraversal defaults to false, Set(true) marks the interactable ready and also
        /// clears any traversal flag from an earlier call.
        /// </summary>
        public void Set(bool isReady, bool isTraversal = false)
        {
            this.isTraversal = isTraversal;
            this.isReady = isReady;
        }
    }

    [Serializable]
    public class TapePlayerWheelCloudMessage : CloudMessage<TapePlayerWheelCloudMessage>
    {
        public float rotation;

        public void Set(float rotation)
        {
            this.rotation = rotation;
        }
    }


    [Serializable]
    public class TapePlayerTargetRotationCloudMessage : CloudMessage<TapePlayerTargetRotationCloudMessage>
    {
        /// <summary>
        /// Named targetRotation rather than rotation, so it serializes under a different key from
        /// the wheel message's rotation field.
        /// </summary>
        public float targetRotation;

        public void Set(float targetRotation)
        {
            this.targetRotation = targetRotation;
        }
    }

    [Serializable]
    public class TapeRadialSpeedCloudMessage : CloudMessage<TapeRadialSpeedCloudMessage>
    {
        public float radialSpeed;

        public void Set(float radialSpeed)
        {
            this.radialSpeed = radialSpeed;
        }
    }


    [Serializable]
    public class ShowChoicesCloudMessage : CloudMessage<ShowChoicesCloudMessage>
    {
        public bool show;        
        public bool hasLeftChoice;
        public bool hasRightChoice;
        public bool hasTopChoice;
        public float timeLimit;

        /// <summary>
        /// Every field is overwritten on each call; for example, Set(true) gives show = true, all
        /// three choice flags true and timeLimit = -1, while Set(false) resets the flags to those
        /// same defaults.
        /// </summary>
        public void Set(bool show, float timeLimit = -1.0f, bool hasLeftChoice = true, bool hasRightChoice = true, bool hasTopChoice = true)
        {
            this.show = show;
            this.hasLeftChoice = hasLeftChoice;
            this.hasRightChoice = hasRightChoice;
            this.hasTopChoice = hasTopChoice;
            this.timeLimit = timeLimit;
        }
    }

    /// <summary>
    /// Declares no fields, so the message type itself is the whole content; the same holds for the
    /// cancel and platform-initialized messages below.
    /// </summary>
    [Serializable]
    public class SelectionStartedCloudMessage : CloudMessage<SelectionStartedCloudMessage>
    {
    }

    [Serializable]
    public class SelectionCanceledCloudMessage : CloudMessage<SelectionCanceledCloudMessage>
    {
    }

    [Serializable]
    public class SelectedChoiceCloudMessage : CloudMessage<SelectedChoiceCloudMessage>
    {
        public string choice;

        public void Set(string choice)
        {
            this.choice = choice;
        }
    }

    [Serializable]
    public class CloudPlatformInitializedCloudMessage : CloudMessage<CloudPlatformInitializedCloudMessage>
    {
    }
}
