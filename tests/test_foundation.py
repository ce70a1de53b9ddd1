"""基础：登录（后台与考生）、两个外壳、首页、退出。"""
import hashlib
import html
import re

from conftest import post_form


def add_examinee(site, user_no='ks01', password='123', lock='FALSE'):
    con = site.db()
    con.execute("INSERT INTO TestUser (UserNO,UserName,UserPSW,UserPower,IsLock,UserKindID,OfficeID,DutyID) "
                "VALUES (?,?,?,2,?,1,1,1)", (user_no, '考生' + user_no, hashlib.md5(password.encode()).hexdigest(), lock))
    con.commit()
    con.close()


def test_admin_signs_in_to_admin_index_with_super_user_menu(site):
    s, r = site.login('admin', 'admin')
    assert "window.parent.location='Admin_Index.aspx'" in r.text
    frames = s.get(site.url('Admin_Index.aspx')).text
    assert "src='Admin_Left.aspx'" in frames and "src='Admin_Main.aspx'" in frames
    menu = s.get(site.url('Admin_Left.aspx')).text
    assert 'Admin_User_Manage.aspx' in menu and 'Admin_ExamLog_Manage.aspx' in menu
    # 登录写入在线状态与登录日志
    con = site.db()
    assert con.execute("SELECT IsOnline FROM TestUser WHERE UserNO='admin'").fetchone()[0] == 'TRUE'
    assert con.execute("SELECT COUNT(*) FROM AdminLogin WHERE UserID=1").fetchone()[0] >= 1


def test_sign_in_refusals(site):
    assert '密码错误' in site.login('admin', 'wrong')[1].text
    assert '无此用户' in site.login('nobody', 'x')[1].text
    add_examinee(site, 'locked1', '123', lock='TRUE')
    assert '您已被锁定' in site.login('locked1', '123')[1].text


def test_admin_pages_need_a_session(site):
    s = site.session()
    assert 'Admin_Login.aspx' in s.get(site.url('Admin_Left.aspx')).text
    r = s.get(site.url('Admin_Index.aspx'))
    assert r.url.endswith('Admin_Login.aspx')


def test_examinee_through_admin_login_reaches_user_index(site):
    add_examinee(site, 'ks02', 'abc')
    s, r = site.login('ks02', 'abc')
    assert "window.parent.location='User_Index.aspx'" in r.text
    r = s.get(site.url('User_Index.aspx'))
    assert 'User_Left.aspx' in r.text and r.url.endswith('User_Index.aspx')
    # 管理员打开考生外壳被送回后台
    admin, _ = site.login('admin', 'admin')
    assert admin.get(site.url('User_Index.aspx')).url.endswith('Admin_Index.aspx')


def test_examinee_login_goes_to_index_or_come_url(site):
    add_examinee(site, 'ks03', 'pw3')
    s = site.session()
    r = post_form(s, site.url('Login.aspx'), {'tbxUserNo': 'ks03', 'txbUserPSW': 'pw3'}, 'btnLogin')
    assert r.url.endswith('/index.aspx')
    s2 = site.session()
    url = site.url('Login.aspx?ComeUrl=Admin_About.aspx')
    r = post_form(s2, url, {'tbxUserNo': 'ks03', 'txbUserPSW': 'pw3'}, 'btnLogin')
    assert r.url.endswith('/Admin_About.aspx')
    r = post_form(site.session(), site.url('Login.aspx'), {'tbxUserNo': 'ks03', 'txbUserPSW': 'bad'}, 'btnLogin')
    assert '用户名或密码错误' in r.text


def test_logout_ends_the_session(site):
    add_examinee(site, 'ks04', 'pw4')
    s, _ = site.login('ks04', 'pw4')
    assert s.get(site.url('User_Index.aspx')).url.endswith('User_Index.aspx')
    r = s.get(site.url('Logout.aspx'))
    assert r.url.endswith('/index.aspx')
    assert s.get(site.url('User_Index.aspx')).url.endswith('Login.aspx')
    con = site.db()
    assert con.execute("SELECT IsOnline FROM TestUser WHERE UserNO='ks04'").fetchone()[0] == 'FALSE'


def test_admin_log_out_from_the_menu(site):
    s, _ = site.login('admin', 'admin')
    r = post_form(s, site.url('Admin_Left.aspx'), {}, event_target='btnLogOut')
    assert "window.top.location='Admin_Login.aspx'" in r.text
    assert 'Admin_Login.aspx' in s.get(site.url('Admin_Left.aspx')).text


def test_index_shows_the_product_and_the_unlicensed_logo(site):
    r = site.session().get(site.url('index.aspx'))
    assert r.status_code == 200 and '医学考试系统' in r.text
    assert 'banner_13_reg.gif' in r.text
    logo = re.search(r'<img id="imgLogo" src="([^"]*)"', r.text).group(1)
    assert site.session().get(site.url(logo)).headers['Content-Type'] == 'image/gif'


def test_every_menu_link_answers_without_a_parameter_refusal(site):
    add_examinee(site, 'ks05', 'pw5')
    admin, _ = site.login('admin', 'admin')
    user, _ = site.login('ks05', 'pw5')
    for s, menu in [(admin, 'Admin_Left.aspx'), (admin, 'Admin_Left_CT.aspx'), (admin, 'Admin_Left_KSCT.aspx'),
                    (admin, 'Admin_Left_LD.aspx'), (user, 'User_Left.aspx')]:
        page = s.get(site.url(menu), headers={'Referer': site.url(menu)})
        links = re.findall(r'<a [^>]*href="(?!javascript:)([^"]+)"', page.text)
        assert links, menu
        for link in links:
            r = s.get(site.url(html.unescape(link)), headers={'Referer': page.url})
            assert r.status_code == 200 and '必须要有' not in r.text, (menu, link)
    assert '查看答卷' not in page.text  # 没有已交卷的考试时不列出
