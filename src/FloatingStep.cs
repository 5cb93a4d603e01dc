/// <summary>
/// Step device that places added footprints on itself at z -0.1 and, when OnSteped is called,
/// passes its own object up to an OnStepTaped receiver.
/// </summary>
public class FloatingStep : Device
{
    public override void AddFootPrint(UnityEngine.GameObject fp)
    {
        base.AddFootPrint(fp);
        if (transform)
        {
            fp.transform.parent = transform;
            fp.transform.localPosition = new UnityEngine.Vector3(fp.transform.localPosition.x, fp.transform.localPosition.y, -0.1f);
        }
    }

    public void OnSteped()
    {
        SendMessageUpwards("OnStepTaped", gameObject, UnityEngine.SendMessageOptions.DontRequireReceiver);
    }
}
