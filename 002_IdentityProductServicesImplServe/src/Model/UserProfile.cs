namespace Identity.Product.Services.Model
{
    /// <summary>
    /// A signed-in user as the product keeps them: the token and the user it belongs to.
    /// </summary>
    public class UserProfile
    {
        public Token Token { get; set; }
        public User User { get; set; }
    }
}
