/// <summary>
/// Named phases of a turn, from START_PHASE to END_PHASE.
/// </summary>
public enum Phases
{
    START_PHASE,
    DRAW_PHASE,
    PLAN_PHASE_1,
    ATTACK_PHASE,
    PLAN_PHASE_2,
    END_PHASE
}
