/*
 * Inspector-assigned text meshes and an object for showing a featured app.
 */
using UnityEngine;

public class RatingScreenFeaturedApp : MonoBehaviour {
	
    public TextMesh m_appTitle1;
    public TextMesh m_appTitle2;
	
    public TextMesh m_appDescription1;
    public TextMesh m_appDescription2;

    public GameObject m_GO;
}
