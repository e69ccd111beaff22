/*
 * Holds one level's grid, countdown, turn and reward settings in a serializable object, wrapped in
 * a ScriptableObject asset that designers create from the Create menu and edit in the Inspector.
 */
using System;
using UnityEngine;

namespace Gameplay.Feature.Grid
{
    #region GameplayLevel DTO

    /// <summary>
    /// Gameplay level data transfer object.
    /// </summary>
    [Serializable]
    public class GameplayLevelDTO
    {
        [Header("Grid Settings")] 
        public Vector2Int gridSize = new Vector2Int(8, 8);
        /// <summary>
        /// The Min attributes here and below only clamp values edited in the Inspector; values
        /// assigned from code are not checked.
        /// </summary>
        [Min(0.01f)] 
        public float cellSize = 1f;
        public Vector2 cellSpacing = Vector2.zero;
        public bool alignToCamera = true;
        
        [Header("Time Settings")]     
        [Min(1)] 
        public int countdownSeconds = 120;

        [Header("Turn Settings")]
        [Min(1)]
        public int moveCountPerTurn = 16;
        
        [Header("Reward Settings")]
        [Min(0)] 
        public int fanDonate = 100;
    }
    #endregion

    #region GameplayLevelSO DSO
    /// <summary>
    /// Scriptable Object that holds Gameplay Level DTO data.
    /// </summary>
    [CreateAssetMenu(fileName = "DSO_GamePlayLevel", menuName = "Game/Grid/GamePlayLevelDSO")]
    public class GameplayLevelSO : ScriptableObject
    {
        [Header("Grid Settings DTO")]
        public GameplayLevelDTO dto = new GameplayLevelDTO();
    }
    #endregion
}
