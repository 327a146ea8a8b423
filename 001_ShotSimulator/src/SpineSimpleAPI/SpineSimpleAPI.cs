namespace SpineSimpleAPI
{
}
