namespace IXSANIX
{
}
