namespace UDS
{
}
