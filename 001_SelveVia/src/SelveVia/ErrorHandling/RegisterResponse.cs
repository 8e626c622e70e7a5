/*
 * Network response that carries the user registration result data.
 */
using SelveVia.Dto;

namespace SelveVia.ErrorHandling
{
    public class RegisterResponse : GeneralNetworkResponse
    {
        public RegisterUserResponseDto RegisterResponseValues { get; set; }
    }
}
