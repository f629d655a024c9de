/*
 * Holds a fixed table of challenges, each made of one goal and one or more effects, and turns it
 * into a grid of buttons inside a UI container. Init creates one button per table entry, places
 * them three to a row, colours them by their position in the table and makes each click record the
 * chosen challenge number before asking the UI to open an info panel. Refresh and
 * GetProgressPercent both read completion flags from Storage under the key "challenge" plus the
 * 1-based challenge number. Because of that, the table order, the button names and those keys must
 * stay in step. Refresh finds buttons by child index, so Init has to run before it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// No Unity message method is defined here, so nothing builds the grid on its own; Init has to be
/// called from outside, after the inspector fields below have been assigned.
/// </summary>
public class ChallengesController : MonoBehaviour {

    public enum ChallengeGoalType
        {
            SCORE,
            PERFECT_SCORE,
            /// <summary>
            /// SURVIVAL entries in the table never set a goal value, so theirs stays at the default
            /// 0. Every SURVIVAL entry in the table carries a TIME_LIMIT effect.
            /// </summary>
            SURVIVAL
        }

    public enum ChallengeEffectType
    {
        NONE,
        REVERSED_CONTROLS,
        TIME_LIMIT,
        ONLY_PERFECTS,
        EXACT_MATCH,
        SMALL,
        ONLY_BURSTS,
        SPEED,
        FLIP_VIEW
    }

    public struct ChallengeGoal
    {
        public ChallengeGoalType type;
        public int value;
    }

    public struct ChallengeEffect
    {
        public ChallengeEffectType type;
        /// <summary>
        /// Only TIME_LIMIT and SPEED effects set a value in the table; every other effect keeps the
        /// default 0.
        /// </summary>
        public int value;
    }

    public struct Challenge
    {
        public ChallengeGoal goal;
        /// <summary>
        /// Every entry in the table has at least one effect. Entries with nothing special use a
        /// single NONE effect rather than an empty array, so code reading this array can expect a
        /// length of one or more.
        /// </summary>
        public ChallengeEffect[] effects;
    }

    public GameObject challengeButtonPrefab;
    /// <summary>
    /// Sampled once per button in Init, from 0 for the first challenge up to just below 1 for the
    /// last.
    /// </summary>
    public Gradient difficultyGradient;
    /// <summary>
    /// Init adds the buttons as children of this object, and Refresh then looks them up by child
    /// index. Any other children here would shift those indices.
    /// </summary>
    public GameObject container;
    /// <summary>
    /// OpenChallengeInfo sets this to the 1-based number parsed from the clicked button's name, so
    /// challenge table index i appears here as i + 1. It is hidden in the inspector, so only code
    /// assigns it.
    /// </summary>
    [HideInInspector] public int challengeNumberCandidate;
    /// <summary>
    /// Cleared on every button click in OpenChallengeInfo; nothing in this class ever sets it to
    /// true.
    /// </summary>
    [HideInInspector] public bool challengeCandidateCompleted;

    /// <summary>
    /// The table has 42 entries. Position i becomes challenge number i + 1, its button label, its
    /// Storage key suffix and its gradient sample, so reordering or inserting entries changes which
    /// saved completion flag belongs to which challenge. The structs carry no Serializable
    /// attribute, so Unity does not serialize this array, and the initializer here is what every
    /// instance uses.
    /// </summary>
    public Challenge[] challenges = {
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 33 },
            effects = new ChallengeEffect[] { 
                new ChallengeEffect () { type = ChallengeEffectType.NONE } 
            } 
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.PERFECT_SCORE, value = 5 },
            effects = new ChallengeEffect[] { 
                new ChallengeEffect () { type = ChallengeEffectType.NONE } 
            } 
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 33 },
            effects = new ChallengeEffect[] { 
                new ChallengeEffect () { type = ChallengeEffectType.EXACT_MATCH } 
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.PERFECT_SCORE, value = 5 },
            effects = new ChallengeEffect[] { 
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_PERFECTS } 
            } 
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 33 },
            effects = new ChallengeEffect[] { 
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS } 
            } 
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 33 },
            effects = new ChallengeEffect[] { 
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_BURSTS } 
            } 
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 33 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.FLIP_VIEW },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 33 },
            effects = new ChallengeEffect[] { 
                new ChallengeEffect () { type = ChallengeEffectType.SMALL } 
            } 
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 33 },
            effects = new ChallengeEffect[] { 
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 20 } 
            } 
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SURVIVAL },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 30 },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SURVIVAL },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 2 },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 10 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.PERFECT_SCORE, value = 5 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 2 },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.EXACT_MATCH }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 33 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 2 },
                new ChallengeEffect () { type = ChallengeEffectType.FLIP_VIEW },
                new ChallengeEffect () { type = ChallengeEffectType.EXACT_MATCH },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SURVIVAL },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 },
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_BURSTS },
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_PERFECTS },
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 20 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101},
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.PERFECT_SCORE, value = 15},
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101},
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.EXACT_MATCH },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.PERFECT_SCORE, value = 15},
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_PERFECTS },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 2 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101},
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101},
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_BURSTS },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101},
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.FLIP_VIEW },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101},
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SMALL },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101},
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 20 },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SURVIVAL },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 45 },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SURVIVAL },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 25 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.PERFECT_SCORE, value = 7 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.EXACT_MATCH }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 },
                new ChallengeEffect () { type = ChallengeEffectType.FLIP_VIEW },
                new ChallengeEffect () { type = ChallengeEffectType.EXACT_MATCH },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SURVIVAL },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 },
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_BURSTS },
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_PERFECTS },
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 20 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 505 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.PERFECT_SCORE, value = 25 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 505 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.EXACT_MATCH },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.PERFECT_SCORE, value = 25 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_PERFECTS },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 2 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 33 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 505 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_BURSTS },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.FLIP_VIEW },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 505 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SMALL },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 15 },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SURVIVAL },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 60 },
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SURVIVAL },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 20 }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.PERFECT_SCORE, value = 10 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 3 },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS },
                new ChallengeEffect () { type = ChallengeEffectType.EXACT_MATCH }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SCORE, value = 101 },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 },
                new ChallengeEffect () { type = ChallengeEffectType.FLIP_VIEW },
                new ChallengeEffect () { type = ChallengeEffectType.EXACT_MATCH },
                new ChallengeEffect () { type = ChallengeEffectType.REVERSED_CONTROLS }
            }
        },
        new Challenge () { 
            goal = new ChallengeGoal () { type = ChallengeGoalType.SURVIVAL },
            effects = new ChallengeEffect[] {
                new ChallengeEffect () { type = ChallengeEffectType.SPEED, value = 4 },
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_BURSTS },
                new ChallengeEffect () { type = ChallengeEffectType.ONLY_PERFECTS },
                new ChallengeEffect () { type = ChallengeEffectType.TIME_LIMIT, value = 30 }
            }
        }
    };

    /// <summary>
    /// Creates the whole button grid in one pass and then shows completion marks. Each call adds
    /// another full set of buttons to the container, while Refresh only looks at the first
    /// challenges.Length children, so the container is expected to start empty.
    /// </summary>
    public void Init() {
        // Y position of the first row; each later row sits 150 units lower.
        int yStart = -95;
        for (int i = 0; i < challenges.Length; i++) {
            GameObject button = Instantiate(challengeButtonPrefab);
            // The 1-based number is stored as the name because three places reuse it: the label
            // text, the click handler (which parses it back) and the Storage key read in Refresh.
            button.name = "" + (i + 1);
            // SetParent keeps the world position by default, which can leave the new button with
            // an altered scale and rotation. The lines below overwrite both after parenting.
            button.transform.SetParent(container.transform);
            // Column is i % 3 and row is i / 3, using integer division. For example, i = 0 gives
            // (-150, -95), i = 4 gives column 1, row 1, which is (0, -245), and the last entry, i
            // = 41, gives column 2, row 13, which is (150, -2045). The two-argument Vector3 leaves
            // z at 0.
            button.GetComponent<RectTransform>().anchoredPosition = new Vector3(-150 + 150 * (i % 3), yStart - 150 * (i / 3));
            // The lambda captures the button variable declared inside this loop body, so each
            // listener refers to its own button. It reads the name when the click happens.
            button.GetComponent<CustomButtonScript>().onClick.AddListener(delegate () {
                OpenChallengeInfo(button.name);
            });
			// Resets the scale that SetParent may have altered, so buttons come out at prefab size
			// whatever the container's scale.
			button.GetComponent<RectTransform>().localScale = Vector3.one;
			button.GetComponent<RectTransform> ().localRotation = Quaternion.Euler (Vector3.zero);
            // Expects the prefab's first child to hold a Text component for the number label.
            button.transform.GetChild(0).GetComponent<Text>().text = button.name;
            // The 1f factor forces float division; integer division would give 0 for every button
            // except none reaching 1. With 42 entries, button 1 samples 0, button 22 samples 21/42
            // = 0.5 and button 42 samples 41/42 ≈ 0.976, so the gradient's final colour is never
            // used exactly.
            button.GetComponent<Image>().color = difficultyGradient.Evaluate(1f * i / challenges.Length);
        }
        // Runs straight away so buttons for challenges finished earlier show their mark as soon as
        // the grid is built.
        Refresh();
    }

    /// <summary>
    /// Syncs each button's completion marker with Storage. It can be called again whenever a flag
    /// may have changed. It assumes the container's first children are exactly the buttons from
    /// Init, in table order, and that each button has at least two children.
    /// </summary>
    public void Refresh() {
        for (int i = 0; i < challenges.Length; i++) {
            // This lookup is by position, not by name, so child i must be the button for challenge
            // i + 1.
            Transform button = container.transform.GetChild(i);
            // The key is built from the button's name, for example "challenge7" for table index 6,
            // which is the same key GetProgressPercent builds from i + 1.
            if (Storage.GetBool("challenge" + button.name)) {
                // The prefab's second child serves as the marker that is switched on for a
                // completed challenge and off otherwise.
                button.GetChild(1).gameObject.SetActive(true);
            } else {
                button.GetChild(1).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Receives the button name as a string. Init only ever sets names from i + 1, so int.Parse
    /// sees digits here. Both candidate fields are set before OpenInfo is called, so they are
    /// already in place when the info panel opens.
    /// </summary>
    private void OpenChallengeInfo(string number) {
        // Stores the 1-based number; code that looks up the matching table entry needs to subtract
        // 1.
        challengeNumberCandidate = int.Parse(number);
        // Cleared on each click so a value left from an earlier challenge does not carry over to
        // the newly chosen one.
        challengeCandidateCompleted = false;
        GameController.instance.UI.OpenInfo(UIController.InfoType.UNLOCKED_CHALLENGE);
    }
		
	/// <summary>
	/// Counts the challenges whose Storage flag is set and returns them as a fraction from 0 to 1
	/// rather than a 0 to 100 value. For example, 21 of the 42 entries completed gives 0.5. It
	/// builds keys from i + 1 instead of reading button names, so it works before Init has run.
	/// With an empty table, the float division would be 0f / 0, which gives NaN.
	/// </summary>
	public float GetProgressPercent() {
		int complete = 0;
		int length = challenges.Length;
		for (int i = 0; i < length; i++) {
			if (Storage.GetBool ("challenge" +(i+1))) {
				complete++;
			}
		}
		// The 1f factor keeps the division in floating point; with plain ints, any count below the
		// total would come out as 0.
		return 1f * complete / length;
	}
}
