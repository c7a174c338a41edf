/*
 * Base for post-combat tab widgets. Init stores the mediator that FillValues implementations read,
 * so Init must run before FillValues, and TeamMemberLines holds the rows that a fill produced.
 */
using System.Collections.Generic;

namespace MVCS.View.PostCombat
{
    public abstract class PostCombatTeamTabWidgetBase
    {
        public List<PostCombatTeamMemberElement> TeamMemberLines {get; set;}
        protected PostCombatMediator _context;

        public virtual void Init(PostCombatMediator context)
        {
            _context = context;
        }

        public abstract void FillValues();
    }
}
