namespace o0NetIMU
{
}
