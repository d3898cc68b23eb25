/*
 * Checks the cloud message layer. A JSON round trip must rebuild the concrete message type with
 * all its fields. Equality compares type and fields but ignores source. Trigger calls a callback
 * only when the callback's parameter type matches the message. NamedMessage is a local message
 * type showing that a JsonProperty name is used on both sides of the wire.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Oxenfree.Shared;
using SELTEZA.CloudMessaging;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The message passes its own type as CloudMessage's type argument.
    /// </summary>
    public class NamedMessage : CloudMessage<NamedMessage>
    {
        [JsonProperty("level")]
        public int Level { get; set; }
    }

    public class CloudMessageTests
    {
        [Fact]
        public void RoundTripKeepsConcreteTypeAndFields()
        {
            var sent = new MoveInputMessage { source = "pad" };
            sent.Set(new UnityEngine.Vector2(0.5f, -1f));
            sent.SetIsLeftStick(true);

            // FromJSON returns the base type, so the IsType check below shows that the concrete
            // type was recovered from the JSON alone.
            var received = CloudMessage.FromJSON(sent.Json);

            var move = Assert.IsType<MoveInputMessage>(received);
            Assert.Equal(0.5f, move.x);
            Assert.Equal(-1f, move.y);
            Assert.True(move.isLeftStick);
            Assert.Equal("pad", move.source);
        }

        [Fact]
        public void EqualityIgnoresSourceButNotFieldsOrType()
        {
            var a = new MapZoomMessage { zoom = 2f, source = "phone" };
            var b = new MapZoomMessage { zoom = 2f, source = "tablet" };
            var c = new MapZoomMessage { zoom = 3f, source = "phone" };

            Assert.True(a == b);
            Assert.True(a.Equals(b));
            Assert.True(a != c);
            // The cast makes this a comparison between two different message types through the
            // base type.
            Assert.False(new MapToggleMessage() == (CloudMessage)new MapZoomMessage());
            // Two equal messages become one set entry, so hashing must ignore source as well.
            Assert.Single(new HashSet<CloudMessage> { a, b });
            CloudMessage none = null;
            Assert.True(none == null);
            Assert.False(none != null);
        }

        [Fact]
        public void ARenamedPropertyGoesOverTheWire()
        {
            var sent = new NamedMessage { Level = 3 };
            Assert.Equal(3, Assert.IsType<NamedMessage>(CloudMessage.FromJSON(sent.Json)).Level);
        }

        [Fact]
        public void TriggerHandsTheMessageToATypedCallback()
        {
            MapZoomMessage got = null;
            var message = new MapZoomMessage { zoom = 1.5f };
            message.Trigger(new Action<MapZoomMessage>(m => got = m));
            // A callback for another message type must not be called; if it were, the exception
            // would fail the test.
            message.Trigger(new Action<MapToggleMessage>(m => throw new InvalidOperationException()));
            Assert.Same(message, got);
        }
    }
}
