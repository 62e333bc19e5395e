/*
 * Draws a smooth rope through the ropeparts transforms with an SFLineCreator. Even-indexed line
 * points sit on the parts and odd-indexed points on computed midpoints. Each frame the midpoints
 * are bowed along the rope's direction at both ends, and the mesh is rebuilt.
 */
using UnityEngine;

public class scr_rope : MonoBehaviour {

	public SFLineCreator line;
	public Transform[] ropeparts=new Transform[4];
	public Color color=new Color(1,1,1,1);
	float[] partlength;
	Vector3[] linevec;
	public float width;

	// Use this for initialization
	void Start () {
		// n parts need 2n - 1 points: for 4 parts, 7 points, with each midpoint between two parts.
		line.Points = new SFLinePoint[ropeparts.Length*2-1];
		for (int i = 0; i < ropeparts.Length*2-1; i++) {
			line.Points[i] = new SFLinePoint() {
				Pos = new Vector3(0, 0, 0),
				Color = color,
				Width = width
			};
		}
		// Rest distances between neighbouring parts, measured once at Start. The last slot stays 0
		// and is never read.
		partlength = new float[ropeparts.Length];
		for(int i=0;i<ropeparts.Length-1;i++){
			partlength[i]=Vector2.Distance(ropeparts[i].position,ropeparts[i+1].position);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Direction at each part: at the ends, toward the neighbour; inside the rope, from the
		// next part to the previous one, like a tangent.
		linevec=new Vector3[ropeparts.Length];
		for(int i=0;i<ropeparts.Length;i++){
			if(i==0){
				linevec[i]=(ropeparts[i].position-ropeparts[i+1].position).normalized;
			}
			else if(i==ropeparts.Length-1){
				linevec[i]=(ropeparts[i-1].position-ropeparts[i].position).normalized;
			}
			else{
				linevec[i]=(ropeparts[i-1].position-ropeparts[i+1].position).normalized;
			}
		}
		for(int i=0;i<ropeparts.Length;i++){
			line.Points[i*2].Pos=transform.InverseTransformPoint(ropeparts[i].position);
			if(i<ropeparts.Length-1){
				// Each part is pushed half a segment along its tangent. The centre of the two
				// pushed points becomes the midpoint, which curves the rope instead of bending it
				// sharply.
				Vector3 p1=ropeparts[i].position-(linevec[i]*(partlength[i]/2));
				Vector3 p2=ropeparts[i+1].position+(linevec[i+1]*(partlength[i]/2));
				Vector3 center=(p1+p2)/2;
				line.Points[i*2+1].Pos=transform.InverseTransformPoint(center);
			}
		}
		line.UpdateMesh();
	}
}
