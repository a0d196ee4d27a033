/// <summary>
/// Holds scene anchors for the dessert, the bowl and the tool's offscreen, dip and reveal
/// positions, plus a bowl-registration flag.
/// </summary>
public class DipAndRevealSceneSetup : SceneSetup
{
	public UnityEngine.Transform		m_DessertAnchor 		= null;
	public UnityEngine.Transform 		m_BowlAnchor 			= null;
	public UnityEngine.Transform 		m_ToolOffscreenAnchor 	= null;
	public UnityEngine.Transform 		m_ToolDipAnchor 		= null;
	public UnityEngine.Transform 		m_ToolRevealAnchor 		= null;

	public bool							m_MoveBowlIntoScene		= true;
}
