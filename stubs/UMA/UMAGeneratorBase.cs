// Stand-in for UMA's UMAGeneratorBase (UMA character plug-in, not available here): the component that
// builds avatar meshes. Only its type is used (handed to avatars); the build itself is UMADynamicAvatar's
// plain stand-in.
using UnityEngine;

namespace UMA
{
	public class UMAGeneratorBase : MonoBehaviour
	{
	}
}
