/*
 * Colors a player button with its team color and passes its build state to the editor controller.
 */
using UnityEngine;

public class PlayerButton : MonoBehaviour
{
    public int player_num = 1;
    public PlatformState buttonState;
    void Start() {
        // player_num is 1-based: 1 uses team_colors[0]. Values of 0 or below leave the colors
        // unchanged.
        if(player_num > 0) {

            if(gameObject.GetComponentInChildren<UnityEngine.UI.Text>() != null) {
                gameObject.GetComponentInChildren<UnityEngine.UI.Text>().color = MapEditorController.current.team_colors[player_num-1];
            }else {
                // With no Text child, the third of three Images or the second of two is tinted;
                // any other count tints nothing.
                int images = gameObject.GetComponentsInChildren<UnityEngine.UI.Image>().Length;
                if(images == 3) {
                    gameObject.GetComponentsInChildren<UnityEngine.UI.Image>()[2].color = MapEditorController.current.team_colors[player_num-1];

                }else if(images == 2) {
                    gameObject.GetComponentsInChildren<UnityEngine.UI.Image>()[1].color = MapEditorController.current.team_colors[player_num-1];
                }
            }
        }
    }

    public void setBuildState() {
        MapEditorController.current.currentBuildState = buttonState;
    }
}
