/*
 * Player base that Baseball.Player extends, adding pro debut, batting and throwing arms, college,
 * position, two external profile ids and a roster sync flag. Nullable members read as null when
 * not supplied.
 */
using System;

namespace LanvaLix.Scraped.Batball
{
    public class Player : Core.Player
    {
        public DateTime? ProDebut { get; set; }
        
        public ArmDexterity? BattingArm { get; set; }

        public ArmDexterity? ThrowingArm { get; set; }

        public string College { get; set; }

        public string Position { get; set; }
        
        public int? PerfectGameProfileId { get; set; }
        
        public int? PbrProfileId { get; set; }
        
        public bool? SyncToTeamRosters { get; set; }
    }
}
