/*
 * Steps through three intro screens, one per key press. Update picks the step by which objects
 * still exist: destroyed Unity objects compare equal to null. So once merge is gone the next press
 * removes sigtrap, and a press while techs is active loads the main scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class XB1RaldaLioIntro : MonoBehaviour 
{
    public GameObject merge;
    public GameObject sigtrap;
    public GameObject techs;

    public void ShowSigTrapIntro()
    {
        DestroyImmediate(merge);
        sigtrap.SetActive(true);
    }

    public void ShowTechs()
    {
        DestroyImmediate(sigtrap);
        techs.SetActive(true);
    }

    public void GoToMenu()
    {
        SceneManager.LoadScene("XB1_Main");
    }

    public void Update()
    {
        if (Input.anyKeyDown)
        {
            if(merge != null)
            {
                ShowSigTrapIntro();
            }
            else if(sigtrap != null)
            {
                ShowTechs();
            }
            else if(techs.activeSelf)
            {
                GoToMenu();
            }
        }
    }
}
