using System;
using System.Text.Json;

namespace Net {
    /// <summary>
    /// One protocol message: its command and its body, carried serialized as on the wire.
    /// </summary>
    public class Message {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };
        public tf.CSCmdType Cmd;
        private readonly string m_body;

        public Message(tf.CSCmdType cmd, object body) {
            Cmd = cmd;
            m_body = JsonSerializer.Serialize(body, Options);
        }

        public T Body<T>() {
            return JsonSerializer.Deserialize<T>(m_body, Options);
        }
    }
}

namespace Net.HttpHelper {
    /// <summary>
    /// Sends a request to the game server and hands its reply to the callback.
    /// </summary>
    public static class HH {
        public static void SendMsg(tf.CSCmdType cmd, object req, Action<Message> callback) {
            Message reply = GameServer.Handle(new Message(cmd, req));
            if (callback != null) {
                callback(reply);
            }
        }
    }
}
