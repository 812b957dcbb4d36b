// GS2 SDK の Gs2.Realtime (リアルタイム通信のイベントの中身) の代役. 通信はしないので中身は空.
namespace Gs2.Realtime
{
	public enum EventType { JOIN, LEAVE, MESSAGE }

	public class Join { }
	public class Leave { }
	public class Message { }
}
