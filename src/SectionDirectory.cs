/*
 * Keeps a fixed set of sections, east and west, and shows each one as a button in the SectionList
 * UI. A button press moves the lander to a random point in that section's chunk range. Each
 * addition rebuilds the whole list, so adding N sections builds the UI N times.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SectionDirectory : MonoBehaviour {
    private List<Section> sectionlist;
    private Transform sectionListUI;
    private LanderControl lander;
	private char east = 'E';
	private char west = 'W';

	// Use this for initialization
	void Start () {
        sectionlist = new List<Section>();

        sectionListUI = transform.Find ("ViewPort").Find ("SectionList");
        lander = GameObject.Find ("Lander").GetComponent<LanderControl> ();

        //add sections
		addSectionToList(0, east);
		addSectionToList(12, east);
		addSectionToList(15, east);
		addSectionToList(23, east);
		addSectionToList(25, east);
		addSectionToList(31, east);
		addSectionToList(37, east);

		addSectionToList(5, west);
		addSectionToList(9, west);
		addSectionToList(11, west);
		addSectionToList(18, west);
		addSectionToList(25, west);
		addSectionToList(32, west);
		addSectionToList(35, west);
	}

	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// Each call adds the section and then rebuilds every entry, including the earlier ones.
	/// </summary>
	public void addSectionToList(int sectionInt, char letter) {
        sectionlist.Add(new Section(sectionInt, letter));

        // update the directory for sections
        updateSectionDirectory();
    }

	// reload function
	private void updateSectionDirectory() {

		// destroy the section list, do everything from start
		foreach (Transform t in sectionListUI) {
			// Unity's Destroy takes effect at the end of the frame, so old entries linger until
			// then while the new ones are added beside them.
			Destroy(t.gameObject);
		}

        // load the sections after destroy
        foreach (Section s in sectionlist) {
			// One prefab instance per section, parented without keeping world position so the
			// layout places it.
			GameObject sectionLinkObject = Instantiate(Resources.Load ("Prefabs/SectionLink")) as GameObject;
			sectionLinkObject.transform.SetParent(sectionListUI, false);

			Button sectionButton = sectionLinkObject.transform.Find ("SectionButton").GetComponent<Button> ();
			Button infoButton = sectionLinkObject.transform.Find ("InfoButton").GetComponent<Button> ();
			
			// The lambda captures s; C# gives each foreach iteration its own variable, so each
			// button keeps its own section.
			sectionButton.onClick.AddListener(delegate {
				lander.randomTeleportChunk(s.minChunk, s.maxChunk);
			});

			sectionButton.GetComponentInChildren<Text>().text = s.sectionNum;

		}
	}
}
