namespace Alpha.Map
{
}
