/*
 * Handles the main menu buttons: resume, new game, quit, and toggling the options and credits
 * scenes. NewGame asks for confirmation through the global message box when a save already exists.
 * Patch notes are loaded in Start as lines from a text resource and shown in pages. Each page is
 * measured with the message text's TextGenerator, and its More button reopens the box at the line
 * where the page stopped.
 */
using UnityEngine;
using System;

public class UIMenu : UICore
{
    /// <summary>
    /// Caps both how many source lines a page tries and how many wrapped lines it may render.
    /// </summary>
    const int MAX_LINES = 5;
    string[] m_patchNoteLines;

    void OnEnable()
    {
    }

    void Start()
    {
        // Start must run before PatchNotes, which reads m_patchNoteLines.
        TextAsset textAsset = (TextAsset)Resources.Load("PatchNotes");
        m_patchNoteLines = textAsset.text.Split('\n');
    }

    public void PlayGame()
    {
        GameManager.ResumeGame();
    }
  
    public void NewGame()
    {
        // The warning includes the current score so the player sees what would be lost. The new
        // game only starts from the confirm callback.
        if (SaveFile.Exists())
        {
            GlobalMessageManager.Get().SendOutGameGlobalMessage(
                L10n.Get(L10n.LocaleSection.GlobalMessages, "WarningTitle"),
                L10n.Get(L10n.LocaleSection.GlobalMessages, "DeleteCurrentProgressMessage", ScoreManager.GetScore().ToString()),
                L10n.Get(L10n.LocaleSection.GlobalMessages, "YesButton"),
                L10n.Get(L10n.LocaleSection.GlobalMessages, "NoButton"),
                () => { GameManager.NewGame(); });

        }
        else
        {
            GameManager.NewGame();
        }
    }

    public void ExitGame()
    {
        Application.Quit();
    }

    public void OpenOptionsMenu()
    {
        // Unlike the HUD version, toggling options here does not change timeScale.
        if (!SceneManager.IsSceneOpen(SCENES.Options))
        {
            SceneManager.OpenScene(null, false, SCENES.Options);
        }
        else
        {
            SceneManager.CloseScene(null, SCENES.Options);
        }
    }

    public void OpenCredits()
    {
        if (!SceneManager.IsSceneOpen(SCENES.Credits))
        {
            SceneManager.OpenScene(null, false, SCENES.Credits);
        }
        else
        {
            SceneManager.CloseScene(null, SCENES.Credits);
        }
    }

    public void PatchNotes()
    {
        ShowMorePatchNotes(0);
    }

    void ShowMorePatchNotes(int startIndex)
    {
        string final = string.Empty;
        string moreButton = L10n.Get(L10n.LocaleSection.GlobalMessages, "MoreButton");

        // The page's source range is clamped to the file. With 3 lines and startIndex 0, lastLine
        // becomes 3.
        int lastLine = startIndex + MAX_LINES;

        if (lastLine > m_patchNoteLines.Length)
        {
            lastLine = m_patchNoteLines.Length;
        }

        UnityEngine.UI.Text text = GlobalMessageManager.Get().OutGameGlobalMessageText;
        TextGenerator generator = text.cachedTextGenerator;
        Rect textRect = GlobalMessageManager.Get().OutGameGlobalMessageRect;
        // Text is measured in a box 20 units narrower than the message rect, leaving a margin for
        // the rendered text.
        Vector2 extents = new Vector2(textRect.width - 20, textRect.height);
        TextGenerationSettings settings = text.GetGenerationSettings(extents);

        int i = startIndex - 1;
        bool linesMaxed = false;

        do
        {
            i++;
            if (i < m_patchNoteLines.Length)
            {
                // The candidate line is measured together with the text already on the page. If
                // the wrapped result would pass MAX_LINES, the line is left for the next page and
                // the loop stops.
                generator.Populate(final + m_patchNoteLines[i], settings);
                if (generator.lineCount <= MAX_LINES)
                {
                    final += m_patchNoteLines[i] + '\n';
                }
                else
                {
                    linesMaxed = true;
                }

            }
        } while (i < lastLine && !linesMaxed);

        // The More button is hidden once i has passed the last line, so a page cut short by
        // wrapping still leads to the rest. An empty label hides it.
        if (i >= m_patchNoteLines.Length)
        {
            moreButton = string.Empty;
        }

        GlobalMessageManager.Get().SendOutGameGlobalMessage(
            L10n.Get(L10n.LocaleSection.GlobalMessages, "PatchNotesTitle"),
                final,
            L10n.Get(L10n.LocaleSection.GlobalMessages, "ThanksButton"),
            moreButton,
            null,
            () => { if (i < m_patchNoteLines.Length) ShowMorePatchNotes(i); }
        );
    }


}
