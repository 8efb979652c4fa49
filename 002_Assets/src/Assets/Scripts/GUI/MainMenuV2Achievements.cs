/*
 * Shows the achievements grid. Earned achievements get their own icon and the rest a shared locked
 * icon, and the name and description of one achievement are shown when it is selected. With a
 * gamepad, a cursor moves over a 6-by-3 grid whose bottom row holds the back control. MainMenuV2
 * opens and closes this screen and supplies the shared State and gamepad flag.
 */
using System.Linq;
using Assets.Scripts.GUI;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuV2Achievements : MonoBehaviour
{
    public Text HeaderText;
    public Text AchievementName;
    public Text AchievementDescription;
    public GameObject Cursor;
    public MainMenuV2 MainMenuV2;
    public Button[] Buttons;
    public Sprite[] ButtonImages;

    [SerializeField] 
    private Point _cursorPos = new Point(0, 0);

    private void Start()
    {
        HeaderText.text = "== " + Language.Get("MAINMENU_ACHIEVEMENTS") + " ==";
 
    }

    public void RefreshScreen()
    {
        // The cursor cell maps to a list index as 6 * row + column; for example, row 1 and column
        // 2 give 8.
        SelectAchievementDetails(6 * _cursorPos.Y + _cursorPos.X);
        for (int i = 0; i < Buttons.Length; i++)
        {
            // Button i shows achievement id i + 1, so GetAchievement is 1-based while
            // SelectAchievementDetails indexes the list from 0. ButtonImages[12] is the locked
            // icon, so that array needs at least 13 sprites.
            if( GameState.GetAchievement((uint)(i + 1)).IsEarned )
            {
                Buttons[i].image.overrideSprite = ButtonImages[i];
            }
            else
            {
                Buttons[i].image.overrideSprite = ButtonImages[12];
            }
        } 
    }
    
    private void Update()
    {
        if (!MainMenuV2.GamePadConnected) return;
        if (MainMenuV2.State != MainMenuState.Achievements) return;
        
        if (GameManager.Instance.Controls.Down())
        {
            _cursorPos.Y++;
            // Rows wrap between 0 and 2, and the column handlers below wrap columns between 0 and
            // 5.
            if (_cursorPos.Y > 2)
            {
                _cursorPos.Y = 0;
            }
            RepositionMarker();
        }

        if (GameManager.Instance.Controls.Up())
        {
            _cursorPos.Y--;
            if (_cursorPos.Y < 0)
            {
                _cursorPos.Y = 2;
            }
            RepositionMarker();
        }

        if (GameManager.Instance.Controls.Right())
        {
            _cursorPos.X++;
            if (_cursorPos.X > 5)
            {
                _cursorPos.X = 0;
            }
            RepositionMarker();
        }

        if (GameManager.Instance.Controls.Left())
        {
            _cursorPos.X--;
            if (_cursorPos.X < 0)
            {
                _cursorPos.X = 5;
            }
            RepositionMarker();
        }

        if (GameManager.Instance.Controls.Action())
        {
            if( _cursorPos.Y == 2 ) // Back
            {
                MainMenuV2.SwitchAchievementsToExtras();
            }
            else 
            {
                SelectAchievementDetails(6 * _cursorPos.Y + _cursorPos.X);
            }
        }

        // Cancel, Menu and Back all return to the extras screen from any cell, not only from the
        // back row.
        if ( GameManager.Instance.Controls.Cancel() || GameManager.Instance.Controls.Menu() || GameManager.Instance.Controls.Back() )
        {
            MainMenuV2.SwitchAchievementsToExtras();
        }

    }

    public void UpdateGamepad()
    {
        Cursor.SetActive(MainMenuV2.GamePadConnected);
        if (MainMenuV2.GamePadConnected) RepositionMarker();
    }

    void RepositionMarker()
    {
        // The bottom row only holds the back control, so the column is pinned to 5 there. Pressing
        // left gives 4 and is reset to 5, and leaving the row upward lands on column 5.
        if ( _cursorPos.Y == 2 )
        {
            _cursorPos.X = 5;
        }
        
        // Cells are 250 units apart starting from (-670, 199); for example, column 5 and row 2 put
        // the cursor at (580, -301, -2).
        Cursor.transform.localPosition = new Vector3(
        -670 + _cursorPos.X * 250,
        199 - _cursorPos.Y * 250,
        -2
        );
    }
    
    public void SelectAchievementDetails(int index)
    {
        // A null list, or an index outside it, leaves the current name and description unchanged.
        if (GameState.GetAchievements() == null || index < 0 || index >= GameState.GetAchievements().Count )
        {
            return;
        }
        
        var achievement = GameState.GetAchievements()[index];
        AchievementName.text = achievement.Name;
        AchievementDescription.text = achievement.Description;
    }
    
}
