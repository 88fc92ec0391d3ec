/*
 * Match results variant of ResultsController, with no added behaviour.
 */
using UnityEngine;

public class MatchResultsController : ResultsController
{
}
