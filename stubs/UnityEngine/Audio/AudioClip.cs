// Unity の AudioClip の代役. 音の入っていない長さ 0 の置き物.
namespace UnityEngine
{
	public class AudioClip : Object { }
}
