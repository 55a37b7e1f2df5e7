/*
 * Slides a set of UI pages sideways, one page at a time, with Previous and Next buttons. NextPage
 * or PreviousPage picks the incoming page, places it off-screen and sets the scroll state
 * (previousPage, currentPage, enterX, exitX, scrollTimer, flag_isScrolling). Update reads that
 * state each frame, moving the outgoing page off-screen and the incoming page to x = 0, then hides
 * the outgoing page. OnEnable shows only the clamped current page and sets which buttons are
 * usable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageScroll : MonoBehaviour
{
    public RectTransform[] page;
    public Button btnPrevious;
    public Button btnNext;
    /// <summary>
    /// Off-screen distance as a multiple of screen width: on a 1920-pixel-wide screen, 1.5 puts a
    /// waiting page at x = 2880 or -2880.
    /// </summary>
    public float pageSpacingFactor = 1.5f;
    /// <summary>
    /// Length of one slide in seconds; Update adds deltaTime / scrollTime to the progress each
    /// frame.
    /// </summary>
    public float scrollTime = 1.0f;
    public int currentPage = 0;
    private int previousPage;
    private float enterX;
    private float exitX;
    private float scrollTimer;
    /// <summary>
    /// Set while a slide is running; both page methods return early so a second request cannot
    /// change the pages mid-animation.
    /// </summary>
    private bool flag_isScrolling;


    public void NextPage()
    {
        if (flag_isScrolling)
        {
            return;
        }
        previousPage = currentPage;
        // Clamping keeps the index inside the array, so a request past the last page stays on it.
        currentPage = Mathf.Clamp(currentPage + 1, 0, page.Length - 1);
        SetNavButtons();

        // Moving forward, the new page comes in from the right and the old one leaves to the left;
        // PreviousPage mirrors these signs.
        enterX = Screen.width * this.pageSpacingFactor;
        exitX = -Screen.width * this.pageSpacingFactor;
        // The incoming page is activated and moved to its start x before the first Update frame,
        // so it never shows at its old position.
        page[this.currentPage].gameObject.SetActive(true);
        var localPosition = page[this.currentPage].localPosition;
        localPosition.x = enterX;
        page[this.currentPage].localPosition = localPosition;
        scrollTimer = 0.0f;
        flag_isScrolling = true;
    }

    public void PreviousPage()
    {
        if (flag_isScrolling)
        {
            return;
        }
        previousPage = currentPage;
        currentPage = Mathf.Clamp(currentPage - 1, 0, page.Length - 1);
        SetNavButtons();

        enterX = -Screen.width * this.pageSpacingFactor;
        exitX = Screen.width * this.pageSpacingFactor;
        page[this.currentPage].gameObject.SetActive(true);
        var localPosition = page[this.currentPage].localPosition;
        localPosition.x = enterX;
        page[this.currentPage].localPosition = localPosition;
        scrollTimer = 0.0f;
        flag_isScrolling = true;
    }

    void SetNavButtons()
    {
        // Both buttons are re-enabled first, then turned off at the ends; with a single page both
        // stay off.
        btnPrevious.interactable = true;
        btnNext.interactable = true;

        if (currentPage == 0) { btnPrevious.interactable = false; }
        if (currentPage == page.Length - 1) { btnNext.interactable = false; }
    }

    private void Update()
    {
        if (flag_isScrolling)
        {
            // Progress runs from 0 to 1: with scrollTime 1 at 60 fps each frame adds about 0.0167,
            // so the slide lasts about 60 frames.
            scrollTimer = Mathf.Clamp01(scrollTimer + Time.deltaTime / this.scrollTime);
            {
                var localPosition = this.page[this.previousPage].localPosition;
                // SmoothStep eases in and out, so both pages move slowly at the start and end and
                // fastest in the middle.
                localPosition.x = Mathf.SmoothStep(0, exitX, scrollTimer);
                this.page[this.previousPage].localPosition = localPosition;
            }
            {
                var localPosition = this.page[this.currentPage].localPosition;
                localPosition.x = Mathf.SmoothStep(enterX, 0, scrollTimer);
                this.page[this.currentPage].localPosition = localPosition;
            }
            // The exact comparison works because Clamp01 stops the timer at exactly 1.0.
            if (scrollTimer == 1.0f)
            {
                // The outgoing page is hidden only after it has fully left, and clearing the flag
                // lets the next request through.
                this.page[this.previousPage].gameObject.SetActive(false);
                this.flag_isScrolling = false;
            }
        }
    }

    private void OnEnable()
    {
        // Clamps the Inspector value so the loop below always finds one page to show.
        currentPage = Mathf.Clamp(currentPage, 0, page.Length - 1);
        for (int i = 0; i < page.Length; i++)
        {
            if (i == currentPage)
            {
                this.page[i].gameObject.SetActive(true);
            }
            else
            {
                this.page[i].gameObject.SetActive(false);
            }
        }
        SetNavButtons();
    }
}
