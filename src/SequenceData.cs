/*
 * Ordered list of part pools read by ProcedureSegmentCreator.SetSequenceList.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class SequenceData : MonoBehaviour {

	public List<ProcedureSegmentParts> sequence;
}
