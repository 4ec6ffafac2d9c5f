/*
 * Draws progress toward the five reward thresholds as one bar split into segments ending at 0.165,
 * 0.375, 0.575, 0.785 and 1. The current total picks the segment, while the fill and label show
 * the total from before the last game. After a game, a coroutine counts up to the current total.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StarObservatoryWindowRewardWindowProgressBar : MonoBehaviour {

    [SerializeField] private UISprite yellowBar;
    [SerializeField] private UILabel pointsLabel;
    private SearchDTO searchDTO;
    private bool afterGame;

    public void Initialize(SearchDTO searchDTO, bool afterGame) {
        this.afterGame = afterGame;
        this.searchDTO = searchDTO;
        InitializeView();
    }

    private void InitializeView() {
        // Example with first two thresholds 100 and 300, AllPoints 250 and AllPointsPerGame 100:
        // oldPoints is 150, the second branch applies, the label reads 150/300, and the fill is
        // 0.165 + 0.21 × 50/200 = 0.2175.
        int oldPoints = searchDTO.AllPoints - searchDTO.AllPointsPerGame;
        if (searchDTO.AllPoints < searchDTO.Rewards[0].points) {
            pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[0].points;
            yellowBar.fillAmount = 0.165f * (oldPoints / (float) searchDTO.Rewards[0].points);
        } else if (searchDTO.AllPoints < searchDTO.Rewards[1].points && searchDTO.AllPoints >= searchDTO.Rewards[0].points) {
            pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[1].points;
            yellowBar.fillAmount = 0.165f + 0.21f * ((oldPoints - searchDTO.Rewards[0].points) / (float) (searchDTO.Rewards[1].points - searchDTO.Rewards[0].points));
        } else if (searchDTO.AllPoints < searchDTO.Rewards[2].points && searchDTO.AllPoints >= searchDTO.Rewards[1].points) {
            pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[2].points;
            yellowBar.fillAmount = 0.375f + 0.20f * ((oldPoints - searchDTO.Rewards[1].points) / (float) (searchDTO.Rewards[2].points - searchDTO.Rewards[1].points));
        } else if (searchDTO.AllPoints < searchDTO.Rewards[3].points && searchDTO.AllPoints >= searchDTO.Rewards[2].points) {
            pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[3].points;
            yellowBar.fillAmount = 0.575f + 0.21f * ((oldPoints - searchDTO.Rewards[2].points) / (float) (searchDTO.Rewards[3].points - searchDTO.Rewards[2].points));
        } else if (searchDTO.AllPoints < searchDTO.Rewards[4].points && searchDTO.AllPoints >= searchDTO.Rewards[3].points) {
            pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[4].points;
            yellowBar.fillAmount = 0.785f + 0.215f * ((oldPoints - searchDTO.Rewards[3].points) / (float) (searchDTO.Rewards[4].points - searchDTO.Rewards[3].points));
        }

        if (!afterGame) {
            return;
        }
        StartCoroutine(FillPoints());
    }

    private IEnumerator FillPoints() {
        yield return new WaitForSeconds(0.5f);
        // Zeroing AllPointsPerGame on the shared DTO makes later opens treat the whole total as
        // already counted, so the animation plays once per game.
        int oldPoints = searchDTO.AllPoints - searchDTO.AllPointsPerGame;
        searchDTO.AllPointsPerGame = 0;
        // Counts in steps of 10, then in steps of 1 once within 10 of the total: from 150 to 175
        // it goes 160, 170, then 171 through 175. Each WaitForSeconds lasts at least a frame, so
        // there is at most one step per frame.
        while (oldPoints < searchDTO.AllPoints) {
            yield return new WaitForSeconds(0.001f);
            if (oldPoints + 10 > searchDTO.AllPoints) {
                oldPoints += 1;
            } else {
                oldPoints += 10;
            }

            // A total exactly on a threshold falls in the lower segment here; for example, 100
            // with a first threshold of 100 fills toward 0.165.
            if (searchDTO.AllPoints <= searchDTO.Rewards[0].points) {
                yellowBar.fillAmount = 0.165f * (oldPoints / (float) searchDTO.Rewards[0].points);
                pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[0].points;
            } else if (searchDTO.AllPoints <= searchDTO.Rewards[1].points && searchDTO.AllPoints > searchDTO.Rewards[0].points) {
                yellowBar.fillAmount = 0.165f + 0.21f * ((oldPoints - searchDTO.Rewards[0].points) / (float) (searchDTO.Rewards[1].points - searchDTO.Rewards[0].points));
                pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[1].points;
            } else if (searchDTO.AllPoints <= searchDTO.Rewards[2].points && searchDTO.AllPoints > searchDTO.Rewards[1].points) {
                yellowBar.fillAmount = 0.375f + 0.20f * ((oldPoints - searchDTO.Rewards[1].points) / (float) (searchDTO.Rewards[2].points - searchDTO.Rewards[1].points));
                pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[2].points;
            } else if (searchDTO.AllPoints <= searchDTO.Rewards[3].points && searchDTO.AllPoints > searchDTO.Rewards[2].points) {
                yellowBar.fillAmount = 0.575f + 0.21f * ((oldPoints - searchDTO.Rewards[2].points) / (float) (searchDTO.Rewards[3].points - searchDTO.Rewards[2].points));
                pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[3].points;
            } else if (searchDTO.AllPoints <= searchDTO.Rewards[4].points && searchDTO.AllPoints > searchDTO.Rewards[3].points) {
                yellowBar.fillAmount = 0.785f + 0.215f * ((oldPoints - searchDTO.Rewards[3].points) / (float) (searchDTO.Rewards[4].points - searchDTO.Rewards[3].points));
                pointsLabel.text = oldPoints + "/" + searchDTO.Rewards[4].points;
            }
        }
    }
}
